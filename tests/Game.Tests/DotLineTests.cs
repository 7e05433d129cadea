using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DotLine;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>DotLine from Home: the guide of each mode, the moves, hint, undo and reset, settlement; the level editor;
    /// the rules of the moves and of the guide levels.</summary>
    public class DotLineTests
    {
        const string Home = "HawkMain/CanvasRoot/HomeView/";
        const string GameView = "HawkMain/CanvasRoot/GameView/";
        const string Next = "tap HawkMain/CanvasRoot/LevelSettleMentView/btnNext";
        const string Dot = "DotLineGame/DotItem(Clone)";
        // a dot that no line passes at the built-in levels' double taps
        const string FreeDot = Dot + "[13]";

        static DotLineLevel Level(int section, int level)
        {
            // Section numbers start at 1, levels at 0, as in BlocksTests.Solution.
            return JsonUtility.FromJson<BaseLevelList<DotLineLevel>>(BlocksTests.SectionText("dotline_" + section + ".txt")).list[level];
        }

        /// <summary>The part of the screen under a board's root.</summary>
        static string Board(string screen, string root)
        {
            // The board starts at its root's line and ends at the next line that begins with
            // "DotLine", or at the end of the screen.
            int from = screen.IndexOf("\n" + root + " <");
            Assert.True(from >= 0, "no " + root + " on the screen");
            // Searching starts past the root's own line so the root is not found again.
            int to = screen.IndexOf("\nDotLine", from + root.Length + 2);
            return to < 0 ? screen.Substring(from) : screen.Substring(from, to - from);
        }

        static int Lines(string screen, string root = "DotLineGame")
        {
            // Counts only lines directly under the root, indented two spaces; the first has no
            // "[n]" suffix.
            return Regex.Matches(Board(screen, root), @"\n  DotLineItem\(Clone\)(\[\d+\])? <").Count;
        }

        /// <summary>The dots of the game board on the screen, by lattice index (column * 5 + row).</summary>
        static Vector2[] Dots(string screen)
        {
            // Dots are taken in screen order, which stands for lattice index on the 5 by 5 board
            // (0 to 24).
            return Regex.Matches(Board(screen, "DotLineGame"), @"DotItem\(Clone\)\[\d+\][^\n]* @(-?\d+),(-?\d+)")
                .Select(m => new Vector2(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value))).ToArray();
        }

        /// <summary>Drags the line between two dots (lattice indexes), held at its middle, onto a dot.</summary>
        static string Move(Vector2[] dots, int start, int end, int target)
        {
            // Holding the line at its middle keeps the press off both of its end dots.
            Vector2 middle = (dots[start] + dots[end]) / 2;
            return string.Format(CultureInfo.InvariantCulture, "drag {0},{1} {2}[{3}]", middle.x, middle.y, Dot, target);
        }

        /// <summary>A stored hint as the user's move (hints are stored newest first): a double tap, or the line k
        /// (two packed dot indexes) dragged onto the dot p (packed column and row).</summary>
        static string[] Step(Vector2[] dots, DotLineHint hint)
        {
            if (hint.IsDoubleClick()) return new[] { "wait 0.5", "tap " + FreeDot, "tap " + FreeDot };
            // k holds the start dot above bit 9 and the end dot in the low 9 bits. p holds column
            // and row the same way. For example, p = 1025 = 2 * 512 + 1 is column 2, row 1, which
            // is lattice dot 11.
            return new[] { Move(dots, hint.k >> 9, hint.k & 511, (hint.p >> 9) * 5 + (hint.p & 511)) };
        }

        /// <summary>Plays a built-in level with its stored moves; returns the screen before each move and the last one.</summary>
        static List<string> Play(HostSession s, int section, int level)
        {
            var screens = new List<string> { s.Do("screen") };
            // Dots never move, so the first screen gives every move's coordinates.
            Vector2[] dots = Dots(screens[0]);
            // Reversed so the oldest hint is played first.
            foreach (DotLineHint hint in Level(section, level).hints.Reverse()) screens.Add(s.Do(Step(dots, hint).Concat(new[] { "wait 1", "screen" }).ToArray()));
            screens.Add(s.Do("wait 2", "screen"));
            return screens;
        }

        static string GuideText(string screen)
        {
            Match m = Regex.Match(screen, "guideText \"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : null;
        }

        [Fact]
        public void ANewPlayerIsGuidedInEachModeAndPlaysItsLevelsToSettlement()
        {
            using (var s = new HostSession(HostProcess.NewFolder()))
            {
                string screen = s.Do("wait 6", "tap " + Home + "group/DOTLINE", "wait 2", "screen");
                Assert.Contains("txtLevel \"Novice 1 - 1\"", screen);
                Assert.Contains("btnSkip [button]", screen);
                // The target picture is drawn on DotLineTopGraph, separate from the game board.
                Assert.Equal(1, Lines(screen));
                Assert.Equal(4, Lines(screen, "DotLineTopGraph"));
                Assert.Contains("head [image hint-arrow-head]", screen);

                // classic: a text a move; the picture made, settlement
                List<string> screens = Play(s, 1, 0);
                Assert.Equal(new[] { "Drag the line onto a dot", "Transform the lines into the picture", "Lines cannot intersect", null },
                    screens.Take(4).Select(GuideText));
                // Each move splits one line into two, adding one line.
                Assert.Equal(new[] { 1, 2, 3, 4 }, screens.Take(4).Select(sc => Lines(sc)));
                Assert.Contains("LevelSettleMentView <LevelSettlementView>", screens.Last());

                // the classic guide is done: the next classic level has none
                screen = s.Do(Next, "wait 2", "screen");
                Assert.Contains("txtLevel \"Novice 1 - 2\"", screen);
                Assert.DoesNotContain("btnSkip", screen);
                Assert.Null(GuideText(screen));
                Assert.Contains("LevelSettleMentView", Play(s, 1, 1).Last());

                // mirror: the mirrored line follows each move
                s.Do(Next, "wait 2");
                screens = Play(s, 1, 2);
                Assert.Contains("btnSkip [button]", screens[0]);
                Assert.Equal(new[] { "Drag the line onto a dot", "You can only control one side; the mirror follows" }, screens.Take(2).Select(GuideText));
                // In mirror mode every move is copied, so the count grows by two.
                Assert.Equal(new[] { 2, 4, 6 }, screens.Take(3).Select(sc => Lines(sc)));
                Assert.Contains("LevelSettleMentView", screens.Last());

                s.Do(Next, "wait 2");
                Assert.Contains("LevelSettleMentView", Play(s, 1, 3).Last());

                // puzzle: a double tap swaps the line sets, then the other set moves
                s.Do(Next, "wait 2");
                screens = Play(s, 1, 4);
                Assert.Equal(new[] { "Drag the line onto a dot", "Double tap to switch the lines", "Drag the line onto a dot" }, screens.Take(3).Select(GuideText));
                Assert.Contains("text \"Double tap to switch the lines\" <MultiText>", screens[1]);
                // The double tap changes which lines move, not how many there are.
                Assert.Equal(new[] { 2, 3, 3, 4 }, screens.Take(4).Select(sc => Lines(sc)));
                Assert.Contains("LevelSettleMentView", screens.Last());

                // the next section opens with a mirror level: its guide was done
                screen = s.Do(Next, "wait 2", "screen");
                Assert.Contains("txtLevel \"Regular 1 - 1\"", screen);
                Assert.DoesNotContain("btnSkip", screen);
            }
        }

        [Fact]
        public void LinesBounceBackFromCrossesAndOverlapsUndoJoinsThemHintLeadsAndResetStartsOver()
        {
            using (var s = new HostSession(HostProcess.NewFolder()))
            {
                s.Do("wait 6", "tap " + Home + "group/DOTLINE", "wait 2");
                Play(s, 1, 0);
                string screen = s.Do(Next, "wait 2", "screen");
                Vector2[] dots = Dots(screen);
                // Novice 1 - 2: the top line (dots 0-20) and the bottom line (4-24)
                Assert.Equal(2, Lines(screen));
                // 0-20 is the top row; onto 12 (column 2, row 2) it becomes a V, 0-12 and 12-20.
                Assert.Equal(3, Lines(s.Do(Move(dots, 0, 20, 12), "wait 1", "screen")));
                // the bottom line onto the top middle would cross the V, onto 1,1 would lie along its left arm
                Assert.Equal(3, Lines(s.Do(Move(dots, 4, 24, 10), "wait 1", "screen")));
                Assert.Equal(3, Lines(s.Do(Move(dots, 4, 24, 6), "wait 1", "screen")));
                Assert.Equal(2, Lines(s.Do("tap " + GameView + "buttons/btnUndo", "wait 1", "screen")));

                // After a move, the hint returns the board to its start (3 lines back to 2) and
                // shows its arrow.
                screen = s.Do(Move(dots, 0, 20, 12), "tap " + GameView + "buttons/btnHint", "wait 1", "screen");
                Assert.Equal(2, Lines(screen));
                Assert.Contains("btnHint [button, disabled]", screen);
                Assert.Contains("head [image hint-arrow-head]", screen);
                // the board is locked to the hinted move: another line, or another dot, bounces back
                Assert.Equal(2, Lines(s.Do(Move(dots, 4, 24, 12), "wait 1", "screen")));
                Assert.Equal(2, Lines(s.Do(Move(dots, 0, 20, 6), "wait 1", "screen")));
                // Only the hinted line onto the hinted dot is accepted.
                Assert.Equal(3, Lines(s.Do(Move(dots, 0, 20, 12), "wait 1", "screen")));

                screen = s.Do("tap " + GameView + "buttons/btnReset", "wait 1", "screen");
                Assert.Equal(2, Lines(screen));
                // Reset enables the hint again and removes its arrow.
                Assert.Contains("btnHint [button]", screen);
                Assert.DoesNotContain("head [image", screen);
            }
        }

        [Fact]
        public void TheEditorRefusesCrossingLinesAndSavesALevelWithItsMoves()
        {
            const string Gen = "DotLineLevelGenerator/DotItem(Clone)";
            string folder = HostProcess.NewFolder();
            using (var s = new HostSession(folder, "DotLineGeneratorController"))
            {
                // The two diagonals 0-24 and 4-20 cross at dot 12.
                string screen = s.Do("wait 1", "drag " + Gen + "[0] " + Gen + "[24]", "drag " + Gen + "[4] " + Gen + "[20]", "tap Canvas/saveLines", "screen");
                Assert.Contains("toast \"不能有交叉或者重叠的线\"", screen);
                // The level cannot be saved either while the lines cross.
                Assert.Contains("toast \"不能有交叉或者重叠的线\"", s.Do("tap Canvas/saveLevel", "screen"));

                screen = s.Do("tap Canvas/dropdownDot", "tap Canvas/dropdownDot/Dropdown List/Item 1: 镜像", "screen");
                Assert.Contains("Label \"镜像\"", screen);
                // Choosing the mode clears the editor's board.
                Assert.Equal(0, Lines(screen, "DotLineLevelGenerator"));
                // a line and its mirror; the line moved onto 2,1, the mirror follows onto 2,3
                screen = s.Do("drag " + Gen + "[0] " + Gen + "[20]", "tap Canvas/saveLines", "wait 2", "drag " + Gen + "[10] " + Gen + "[11]", "wait 1", "tap Canvas/saveLevel", "screen");
                Assert.Equal(4, Lines(screen, "DotLineLevelGenerator"));
                Assert.Contains("toast \"保存成功\"", screen);
            }
            var saved = JsonUtility.FromJson<BaseLevelList<DotLineLevel>>(File.ReadAllText(Path.Combine(folder, "DotLine_levels", "DotLine_section_.json")));
            DotLineLevel level = Assert.Single(saved.list);
            Assert.Equal(1, level.m);
            // Only the line drawn is stored, not its mirror: packed 0 << 9 | 20 = 20.
            Assert.Equal(new[] { 20 }, level.lines);
            Assert.Equal(new[] { 20, 1025 }, level.hints.Select(h => new[] { h.k, h.p }).Single());
            // The picture holds the four lines on the board after the move.
            Assert.Equal(4, level.graphs.Length);
        }

        /// <summary>The lines of the editor's board, as dot index pairs.</summary>
        static string[] BoardLines()
        {
            // Each line becomes "low-high" with endpoints as x * 5 + y, sorted as text so the
            // order of objects does not matter. Text order puts "10-20" before "2-22".
            return Object.FindObjectsOfType<DotLineItem>().Where(l => l.name == "DotLineItem(Clone)")
                .Select(l => new[] { l.startPoint.x * 5 + l.startPoint.y, l.endPoint.x * 5 + l.endPoint.y }.OrderBy(i => i))
                .Select(p => string.Join("-", p)).OrderBy(l => l).ToArray();
        }

        [Fact]
        public void ADropSplitsTheLinesItEndsInsideButNeverCrossesOrOverlapsOne()
        {
            const string Gen = "DotLineLevelGenerator/DotItem(Clone)";
            using (var run = new HostRun("DotLineGeneratorController"))
            {
                void Drag(int start, int end, int target)
                {
                    Vector2 middle = (Pointer.ScreenOf(run.Find(Gen + "[" + start + "]")) + Pointer.ScreenOf(run.Find(Gen + "[" + end + "]"))) / 2;
                    run.Do(string.Format(CultureInfo.InvariantCulture, "drag {0},{1} {2}[{3}]", middle.x, middle.y, Gen, target));
                    run.Do("wait 1");
                }
                // the middle row 2-22, the right half of the top row 10-20, the bottom of the left column 3-4
                foreach (string line in new[] { "[2] " + Gen + "[22]", "[10] " + Gen + "[20]", "[3] " + Gen + "[4]" }) run.Do("drag " + Gen + line);
                run.Do("tap Canvas/saveLines");
                string[] start = { "10-20", "2-22", "3-4" };

                // 10-20 onto 12, inside the middle row: both split there; undo joins both again
                Drag(10, 20, 12);
                Assert.Equal(new[] { "10-12", "12-20", "12-22", "2-12", "3-4" }, BoardLines());
                run.Do("tap Canvas/undo");
                Assert.Equal(start, BoardLines());

                // onto 14 it would cross the middle row; the middle row onto 4 would lie along 3-4; 10-20 onto 0 over itself
                Drag(10, 20, 14);
                Drag(2, 22, 4);
                Drag(10, 20, 0);
                // None of the three drops changed the board.
                Assert.Equal(start, BoardLines());
            }
        }

        [Fact]
        public void EachModeGuidesUntilOneOfItsLevelsIsDoneThenOnlyThatOne()
        {
            using (new HostRun(null))
            {
                LevelRuleTests.NewPlayer();
                LevelManager.gameType = GameType.DOTLINE;
                // Sets the current level, then asks whether it is a guide level.
                bool Guide(int section, int level)
                {
                    LevelManager.currentSection = section;
                    LevelManager.currentLevel = level;
                    return DotLineLevelManager.IsGuideLevel();
                }
                // Novice 1: classic, classic, mirror, classic, puzzle; Regular 1 opens with mirror
                Assert.True(Guide(1, 1));
                Assert.True(DotLineLevelManager.IsForceGuideLevel());
                // Only sets the current level, so the next call marks the classic guide done.
                Guide(1, 0);
                DotLineLevelManager.SetForceGuideLevelDone();
                // Once one classic level is done, the guide stays only on that level.
                Assert.False(Guide(1, 1));
                Assert.True(Guide(1, 0));
                Assert.False(DotLineLevelManager.IsForceGuideLevel());

                // The mirror guide is still open in the next section.
                Assert.True(Guide(2, 0));
                Assert.True(Guide(1, 2));
                DotLineLevelManager.SetForceGuideLevelDone();
                Assert.False(Guide(2, 0));
                Assert.True(Guide(1, 4));

                // Another game type is never a DotLine guide level.
                LevelManager.gameType = GameType.BLOCKS;
                Assert.False(DotLineLevelManager.IsGuideLevel());
            }
        }
    }
}
