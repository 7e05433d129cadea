using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Blendoku;
using BlendokuLevel = Blendoku.LevelData;
using Xunit;

namespace Game.Tests
{
    /// <summary>Blendoku from Home: the guide, each level type, swaps, clones, the win, hint and reset; played through
    /// the program's screen and pointer.</summary>
    public class BlendokuTests
    {
        const string Home = "HawkMain/CanvasRoot/HomeView/";
        const string Game = "HawkMain/CanvasRoot/GameView/";
        /// <summary>
        /// A whole command, with its verb, unlike the path prefixes around it.
        /// </summary>
        const string Next = "tap HawkMain/CanvasRoot/LevelSettleMentView/btnNext";
        const string Answer = "Canvas/root/content/answerArea/";
        const string Palette = "Canvas/root/content/selectArea/";

        /// <summary>A built-in level, read as the game reads its section file.</summary>
        static BlendokuLevel Level(int section, int level)
        {
            string text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "blendoku_" + section + ".txt"));
            var blowFish = new BlowFish(Encoding.ASCII.GetBytes(Host.SceneTable.SectionKey)) { IV = Encoding.ASCII.GetBytes(Host.SceneTable.SectionIv) };
            // CBC over the base64 file; the NULs stripped here pad the plaintext to whole cipher
            // blocks and would otherwise end up in the last line.
            string lines = Encoding.UTF8.GetString(blowFish.Decrypt_CBC(Convert.FromBase64String(text))).Replace("\0", "");
            // The level index is zero-based, one line per level, so Level(1, 0) is the first line
            // of blendoku_1.txt.
            return BlendokuLevel.ParseData(lines.Split('\n')[level]);
        }

        /// <summary>The colour each cell of the answer grid or the palette holds on the screen (null: empty), by name.</summary>
        static Dictionary<string, string> Colours(string screen, string area)
        {
            var colours = new Dictionary<string, string>();
            string item = null;
            // The area's header is indented six spaces, its items eight and an item's image
            // twelve; TakeWhile stops at the first line indented less than eight, the end of the
            // area. If the area is absent, IndexOf gives -1 and Substring throws.
            foreach (string line in screen.Substring(screen.IndexOf("      " + area + "\n")).Split('\n').Skip(1).TakeWhile(l => l.StartsWith("        ")))
            {
                // An item line starts a cell as empty; an image line below it, e.g. "
                // image [#B34D61]", gives that item the colour "B34D61".
                Match m = Regex.Match(line, @"^        (item\d+) <GameItemController>");
                // Cells are added in screen order and never removed, so the tests can compare
                // Values in order.
                if (m.Success) colours[item = m.Groups[1].Value] = null;
                m = Regex.Match(line, @"^            image \[#(\w{6})\]");
                if (m.Success) colours[item] = m.Groups[1].Value;
            }
            return colours;
        }

        static string Cell(BlendokuLevel level, string colour)
        {
            // Gives the first cell of that colour, which for a clone pair is the lower one. A
            // colour not in the level gives item0, which matches no cell.
            return Answer + "item" + (level.getLevelList().FindIndex(l => l.color == colour) + 1);
        }

        static string[] Holding(Dictionary<string, string> colours, string colour)
        {
            return colours.Where(c => c.Value == colour).Select(c => c.Key).ToArray();
        }

        /// <summary>Fills every cell with its colour, a tap on the colour (in the palette, else on the grid) and a tap on
        /// the cell; returns the screen after the level.</summary>
        static string Solve(HostSession s, BlendokuLevel level)
        {
            string screen = s.Do("screen");
            List<Level> cells = level.getLevelList();
            for (int i = 0; i < cells.Count; i++)
            {
                Dictionary<string, string> grid = Colours(screen, "answerArea");
                // A cell that already holds its colour is left alone, so a run over a partly
                // solved grid makes no extra moves.
                if (grid["item" + (i + 1)] == cells[i].color) continue;
                string[] fromPalette = Holding(Colours(screen, "selectArea"), cells[i].color);
                // The palette is used first. Otherwise the colour is taken from a grid cell where
                // it does not belong, so a correct cell is never emptied. Substring(4) drops
                // "item", so "item12" checks cells[11]. First throws if the colour is nowhere to
                // take.
                string from = fromPalette.Length > 0 ? Palette + fromPalette[0]
                    : Answer + grid.First(c => c.Value == cells[i].color && cells[int.Parse(c.Key.Substring(4)) - 1].color != c.Value).Key;
                // The screen is read again after every move, since a move can change both areas (a
                // clone partner follows).
                screen = s.Do("tap " + from, "tap " + Answer + "item" + (i + 1), "screen");
            }
            // The settlement view appears only after the wait.
            return s.Do("wait 3", "screen");
        }

        /// <summary>A new player's first level: the guide's move, then the other two colours.</summary>
        static HostSession PastTheGuide(string folder)
        {
            var s = new HostSession(folder);
            string screen = s.Do("wait 6", "tap " + Home + "group/BLENDOKU", "wait 6", "screen");
            // The guide accepts only its own move first: the first palette colour to its cell.
            // Solve then fills the rest.
            s.Do("tap " + Cell(Level(1, 0), Colours(screen, "selectArea")["item1"]));
            Solve(s, Level(1, 0));
            // Closes the dialog that introduces the next level's type.
            s.Do(Next, "wait 3", "tap HawkMain/CanvasRoot/BlendokuGuide/btnClose", "wait 1");
            return s;
        }

        [Fact]
        public void ANewPlayerIsGuidedThenEachLevelTypeIsPlayedToSettlement()
        {
            using (var s = new HostSession(HostProcess.NewFolder()))
            {
                // the guide level: the hand moves from the first palette colour to its cell
                BlendokuLevel level = Level(1, 0);
                // Half a second short of the hand's move to the cell, so it is still at its start.
                string screen = s.Do("wait 6", "tap " + Home + "group/BLENDOKU", "wait 5.5", "screen");
                Assert.Contains("txtLevel \"Novice 1 - 1\"", screen);
                Assert.Contains("btnSkip [button]", screen);
                Assert.Contains("text \"Fill the colors in order\"", screen);
                Assert.Contains("<GuideHand> @340,430", screen);
                Dictionary<string, string> palette = Colours(screen, "selectArea");
                Assert.Equal(new[] { "B34D61", "82608D", "5074B9" }.OrderBy(c => c), palette.Values.OrderBy(c => c));
                Assert.Equal(new[] { "E53935", null, null, null, "1E88E5" }, Colours(screen, "answerArea").Values);
                string target = Cell(level, palette["item1"]);
                // Reads the last digit of the item name as the column, which holds only while the
                // target is item1 to item9.
                int column = int.Parse(target.Substring(target.Length - 1)) - 1;
                // The hand's x is 140 plus 200 per column: the third column gives 540.
                Assert.Contains("<GuideHand> @" + (140 + column * 200) + ",1200", s.Do("wait 1.3", "screen"));

                // the guided move, then a drag (held past a press) and two taps
                screen = s.Do("tap " + target, "screen");
                Assert.DoesNotContain("GuideHand", screen);
                Assert.Null(Colours(screen, "selectArea")["item1"]);
                string dragged = palette["item2"];
                // The drag passes through 540,800, so it is held beyond a press and is not taken
                // as a tap.
                screen = s.Do("drag " + Palette + "item2 540,800 " + Cell(level, dragged), "screen");
                Assert.Equal(dragged, Colours(screen, "answerArea")[Cell(level, dragged).Substring(Answer.Length)]);
                Assert.Null(Colours(screen, "selectArea")["item2"]);
                screen = s.Do("tap " + Palette + "item3", "tap " + Cell(level, palette["item3"]), "wait 3", "screen");
                Assert.Contains("LevelSettleMentView <LevelSettlementView>", screen);

                // clone: the dialog tells the new type; one palette entry a clone pair, and the partner follows
                level = Level(1, 1);
                screen = s.Do(Next, "wait 3", "screen");
                Assert.Contains("type1 \"Cells marked alike are clones", screen);
                screen = s.Do("tap HawkMain/CanvasRoot/BlendokuGuide/btnClose", "wait 1", "screen");
                Assert.DoesNotContain("BlendokuGuideView", screen);
                Assert.Equal(2, Regex.Matches(screen, "clone \\[image blendoku-clone-white\\]").Count);
                Assert.Single(Holding(Colours(screen, "selectArea"), "FDD835"));
                screen = s.Do("tap " + Palette + Holding(Colours(screen, "selectArea"), "FDD835")[0], "tap " + Answer + "item1", "screen");
                Assert.Equal(new[] { "item1", "item6" }, Holding(Colours(screen, "answerArea"), "FDD835"));
                // the colour taken on to another cell takes its partner's too
                screen = s.Do("tap " + Answer + "item1", "tap " + Answer + "item2", "screen");
                Assert.Equal(new[] { "item2" }, Holding(Colours(screen, "answerArea"), "FDD835"));
                Assert.Null(Colours(screen, "answerArea")["item6"]);
                Assert.Contains("LevelSettleMentView", Solve(s, level));

                // unorder: no colour on the grid, every one in the palette
                level = Level(1, 2);
                screen = s.Do(Next, "wait 3", "tap HawkMain/CanvasRoot/BlendokuGuide/btnClose", "wait 1", "screen");
                Assert.All(Colours(screen, "answerArea").Values, Assert.Null);
                Assert.Equal(level.getLevelList().Select(l => l.color).OrderBy(c => c), Colours(screen, "selectArea").Values.OrderBy(c => c));
                Assert.Contains("LevelSettleMentView", Solve(s, level));

                // chaos: every colour on the grid, out of order, the palette empty; two cells swap their colours
                level = Level(1, 3);
                screen = s.Do(Next, "wait 3", "tap HawkMain/CanvasRoot/BlendokuGuide/btnClose", "wait 1", "screen");
                Dictionary<string, string> grid = Colours(screen, "answerArea");
                Assert.Equal(level.getLevelList().Select(l => l.color).OrderBy(c => c), grid.Values.OrderBy(c => c));
                Assert.All(Colours(screen, "selectArea").Values, Assert.Null);
                // Only cells not shown by default can be swapped; Substring(4) turns "item3" into
                // 3, the level's cell index 2.
                string[] free = grid.Keys.Where(k => !level.getLevelList()[int.Parse(k.Substring(4)) - 1].defaultShow).ToArray();
                screen = s.Do("tap " + Answer + free[0], "tap " + Answer + free[1], "screen");
                Assert.Equal(grid[free[1]], Colours(screen, "answerArea")[free[0]]);
                Assert.Equal(grid[free[0]], Colours(screen, "answerArea")[free[1]]);
                Assert.Contains("LevelSettleMentView", Solve(s, level));

                // trap: two more colours than cells to fill; a decoy on the grid keeps the level from its end
                level = Level(1, 4);
                screen = s.Do(Next, "wait 3", "tap HawkMain/CanvasRoot/BlendokuGuide/btnClose", "wait 1", "screen");
                palette = Colours(screen, "selectArea");
                string[] decoys = palette.Values.Except(level.getLevelList().Select(l => l.color)).ToArray();
                // Two decoys in the palette beyond one colour for each hidden cell.
                Assert.Equal(level.getLevelList().Count(l => !l.defaultShow) + 2, palette.Count);
                Assert.Equal(2, decoys.Length);
                // The decoy goes to item2, and item2 and item1 get no real colour in the loop
                // below, so the level stays open.
                s.Do("tap " + Palette + Holding(palette, decoys[0])[0], "tap " + Answer + "item2");
                foreach (Level cell in level.getLevelList().Skip(2).Where(l => !l.defaultShow))
                    s.Do("tap " + Palette + Holding(Colours(s.Do("screen"), "selectArea"), cell.color)[0], "tap " + Cell(level, cell.color));
                // Solve below finds item2 wrong and covers the decoy with the palette's colour for
                // it.
                Assert.DoesNotContain("LevelSettleMentView", s.Do("wait 3", "screen"));
                Assert.Contains("LevelSettleMentView", Solve(s, level));
                Assert.DoesNotContain("exception", s.Errors);
            }
        }

        [Fact]
        public void HintFillsACellAndLocksItResetKeepsItAndALockedCellStays()
        {
            using (HostSession s = PastTheGuide(HostProcess.NewFolder()))
            {
                // a hint with nothing chosen waits for a tap: the clone colour goes to both its cells, locked
                string screen = s.Do("tap " + Game + "buttons/btnHint", "wait 1", "screen");
                Assert.Contains("txtGold \"220\"", screen);
                Assert.Contains("text \"Put each color in the correct place\"", screen);
                screen = s.Do("tap " + Palette + Holding(Colours(screen, "selectArea"), "FDD835")[0], "screen");
                Assert.Equal(new[] { "item1", "item6" }, Holding(Colours(screen, "answerArea"), "FDD835"));
                Assert.Equal(4, Regex.Matches(screen, "lock \\[image blendoku-lock\\]").Count);

                // a colour placed by hand goes back to the palette on reset; the hinted ones stay
                string placed = Holding(Colours(screen, "selectArea"), "E1AB52")[0];
                screen = s.Do("tap " + Palette + placed, "tap " + Answer + "item2", "tap " + Game + "buttons/btnReset", "wait 1", "screen");
                Dictionary<string, string> grid = Colours(screen, "answerArea");
                Assert.Equal(new[] { "item1", "item6" }, Holding(grid, "FDD835"));
                Assert.Null(grid["item2"]);
                Assert.Single(Holding(Colours(screen, "selectArea"), "E1AB52"));
                Assert.Empty(Holding(Colours(screen, "selectArea"), "FDD835"));

                // a locked cell is not taken: a tap on it, then on an empty cell, moves nothing
                screen = s.Do("tap " + Answer + "item1", "tap " + Answer + "item2", "screen");
                // Compares every cell's colour, not only the locked ones.
                Assert.Equal(grid, Colours(screen, "answerArea"));
                Assert.DoesNotContain("cycle", screen);

                // a chaos level hinted and reset still holds each of its colours once
                Solve(s, Level(1, 1));
                s.Do(Next, "wait 3", "tap HawkMain/CanvasRoot/BlendokuGuide/btnClose", "wait 1");
                Solve(s, Level(1, 2));
                BlendokuLevel chaos = Level(1, 3);
                s.Do(Next, "wait 3", "tap HawkMain/CanvasRoot/BlendokuGuide/btnClose", "wait 1");
                for (int i = 0; i < 3; i++)
                {
                    // Each round hints a different cell, item2, item4 and item6, before the reset.
                    screen = s.Do("tap " + Game + "buttons/btnHint", "wait 1", "tap " + Answer + "item" + (2 + 2 * i), "tap " + Game + "buttons/btnReset", "wait 1", "screen");
                    Assert.Equal(chaos.getLevelList().Select(l => l.color).OrderBy(c => c), Colours(screen, "answerArea").Values.OrderBy(c => c));
                }
                // the reset may deal the three free cells in their order, where no move is left to end the level: a swap first
                s.Do("tap " + Answer + "item5", "tap " + Answer + "item8");
                Assert.Contains("LevelSettleMentView", Solve(s, chaos));
                Assert.DoesNotContain("exception", s.Errors);
            }
        }
    }
}
