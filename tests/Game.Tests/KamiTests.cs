/*
 * Kami is exercised two ways here: HostSession runs the built program in its own process and feeds
 * it typed commands, while HostRun starts a scene in this process so a test can also read
 * components directly. The helpers turn board coordinates and colour indexes into tap commands,
 * and pull the move count or an object's screen position out of the printed screen text. Section
 * decrypts a built-in level file, either to seed the editor's saved-levels file or, through Board,
 * to load one level straight onto a preview board. Waits between taps and reads give the fill
 * animation and view changes time to finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Host;
using Kami;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Kami from Home, its level editor and preview, played through the program's screen and pointer; the
    /// flood-fill and win rules.</summary>
    public class KamiTests
    {
        const string Home = "HawkMain/CanvasRoot/HomeView/";
        const string Game = "HawkMain/CanvasRoot/GameView/";
        /// <summary>
        /// Next is a whole command rather than a path prefix: it taps the settlement view's button
        /// that opens the following level.
        /// </summary>
        const string Next = "tap HawkMain/CanvasRoot/LevelSettleMentView/btnNext";
        /// <summary>
        /// The colour menu's toggles, used on both the game screen and the preview; color[i] is the
        /// toggle at index i.
        /// </summary>
        const string Colors = "Canvas/KamiColorMenu/colors/";

        /// <summary>The levels of a built-in section, read as the game reads its section file.</summary>
        static List<KamiLevelZip> Section(int section, out string json)
        {
            // The section file sits next to the test binaries as Base64 text of Blowfish CBC
            // ciphertext, keyed with the host's section key and IV.
            string text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "kami_" + section + ".txt"));
            var blowFish = new BlowFish(Encoding.ASCII.GetBytes(SceneTable.SectionKey)) { IV = Encoding.ASCII.GetBytes(SceneTable.SectionIv) };
            // Decryption leaves zero bytes of padding after the JSON, so every NUL is stripped
            // before parsing; the JSON is handed back as well so a test can write it out as a
            // saved-levels file.
            json = Encoding.UTF8.GetString(blowFish.Decrypt_CBC(Convert.FromBase64String(text))).Replace("\0", "");
            return JsonUtility.FromJson<BaseLevelList<KamiLevelZip>>(json).list;
        }

        /// <summary>A tap on the triangle of the board's column x (from the left) and row y (from the bottom).</summary>
        static string Triangle(int x, int y) { return "tap KamiGame/KamiItem(Clone)[" + (x * 29 + y) + "]"; }

        /// <summary>
        /// Selects the colour at index color in the menu for the next fill.
        /// </summary>
        static string Pick(int color) { return "tap " + Colors + "color[" + color + "]"; }

        /// <summary>
        /// Captures the digits quoted after textSolveCount; with no such line it returns an empty
        /// string, so an equality check against a count fails instead of throwing.
        /// </summary>
        static string Moves(string screen) { return Regex.Match(screen, "textSolveCount \"(\\d+)\"").Groups[1].Value; }

        static string At(string screen, string name) { return Regex.Match(screen, Regex.Escape(name) + " [^@\n]*@(\\d+,\\d+)").Groups[1].Value; }

        [Fact]
        public void ANewPlayerFillsTheGuideLevelWithOneColourThenPlaysTheNext()
        {
            using (var s = new HostSession(HostProcess.NewFolder()))
            {
                // A fresh folder is a new player: wait 6 lets the start reach Home before KAMI is
                // tapped, and the guide level opens with one move and only two colours.
                string screen = s.Do("wait 6", "tap " + Home + "group/KAMI", "wait 2", "screen");
                Assert.Contains("txtLevel \"Novice 1 - 1\"", screen);
                Assert.Equal("1", Moves(screen));
                Assert.Contains("color[0] <KamiColorToggle> [on]", screen);
                Assert.Contains("color[1] <KamiColorToggle> [off]", screen);
                Assert.DoesNotContain("color[2]", screen);
                // The guide level shows its pictures and a skip button in place of the hint
                // button.
                Assert.Contains("imageCenter [image kami-guide-color]", screen);
                Assert.Contains("imageBottom [image kami-guide-tap]", screen);
                Assert.Contains("btnSkip [button]", screen);
                Assert.DoesNotContain("btnHint", screen);
                // Five seconds later the colour and tap pictures give way to the goal picture.
                screen = s.Do("wait 5", "screen");
                Assert.Contains("imageTop [image kami-guide-goal]", screen);
                Assert.DoesNotContain("imageCenter", screen);
                screen = s.Do("tap " + Game + "btnSkip", "wait 1", "screen");
                Assert.DoesNotContain("imageTop", screen);
                Assert.Contains("btnHint [button]", screen);

                // the first colour fills the second colour's region: one colour left
                screen = s.Do(Triangle(4, 14), "wait 1.2", "screen");
                // Triangle(4, 14) tapped item 4 * 29 + 14 = 130, 29 triangles to a column; the
                // count reads 0 after the 1.2 second fill, and the settlement with its 10 xp only
                // shows three seconds later.
                Assert.Equal("0", Moves(screen));
                screen = s.Do("wait 3", "screen");
                Assert.Contains("LevelSettleMentView <LevelSettlementView>", screen);
                Assert.Contains("txtExp \"+10 xp\"", screen);

                // The next level has two moves, a third colour and no guide or skip button.
                screen = s.Do(Next, "wait 2", "screen");
                Assert.Contains("txtLevel \"Novice 1 - 2\"", screen);
                Assert.Equal("2", Moves(screen));
                Assert.Contains("color[2] <KamiColorToggle>", screen);
                Assert.DoesNotContain("[image kami-guide", screen);
                Assert.DoesNotContain("btnSkip", screen);
            }
        }

        [Fact]
        public void HintLeadsStepByStepAndResetRestoresALevelWithNoMovesLeft()
        {
            using (var s = new HostSession(HostProcess.NewFolder()))
            {
                // The same one-move win as above, then Next, leaves the player on Novice 1 - 2
                // with colour 2 picked for the next tap, which spends one of its two moves.
                s.Do("wait 6", "tap " + Home + "group/KAMI", "wait 2", Triangle(4, 14), "wait 4", Next, "wait 2");
                string screen = s.Do(Pick(2), Triangle(1, 14), "wait 1.2", "screen");
                Assert.Equal("1", Moves(screen));

                // the hint starts the level again and points from the first step's colour to its triangle
                screen = s.Do("tap " + Game + "buttons/btnHint", "wait 1", "screen");
                // The hint puts the count back to 2 and is paid for: 220 is a new player's 250
                // coins minus 30; its button is disabled after use.
                Assert.Equal("2", Moves(screen));
                Assert.Contains("btnHint [button, disabled]", screen);
                Assert.Contains("txtGold \"220\"", screen);
                // The arrow sits over colour 0's toggle, the first step's colour.
                Assert.Equal(At(screen, "color[0] <KamiColorToggle>"), At(screen, "hintArrow <KamiHintArrow>"));
                // only that colour on that region: another colour, or another region, does nothing
                Assert.Equal("2", Moves(s.Do(Pick(1), Triangle(1, 14), "wait 1.2", "screen")));
                Assert.Equal("2", Moves(s.Do(Pick(0), Triangle(4, 14), "wait 1.2", "screen")));
                Assert.Equal("1", Moves(s.Do(Triangle(1, 14), "wait 1.2", "screen")));
                // The hint's second step finishes the level; wait 4 covers the fill and the
                // settlement.
                s.Do(Triangle(4, 14), "wait 4");

                // two moves spent and three colours left: the board takes no more taps until reset
                screen = s.Do(Next, "wait 2", Pick(1), Triangle(8, 14), "wait 1.2", Pick(2), Triangle(0, 14), "wait 1.2", "screen");
                // On level 3 both moves are spent with colours that leave three on the board, so
                // the count is 0.
                Assert.Contains("txtLevel \"Novice 1 - 3\"", screen);
                Assert.Equal("0", Moves(screen));
                // A further tap with no moves left brings no settlement.
                screen = s.Do(Pick(0), Triangle(0, 14), "wait 4", "screen");
                Assert.DoesNotContain("LevelSettleMentView", screen);
                // Reset gives back the 2 moves and reselects colour 0.
                screen = s.Do("tap " + Game + "buttons/btnReset", "wait 1", "screen");
                Assert.Equal("2", Moves(screen));
                Assert.Contains("color[0] <KamiColorToggle> [on]", screen);
                // Colour 0 on (2, 14) then (8, 14) solves the restored level within its two moves.
                screen = s.Do(Triangle(2, 14), "wait 1.2", Triangle(8, 14), "wait 4", "screen");
                Assert.Contains("LevelSettleMentView", screen);
            }
        }

        [Fact]
        public void TheEditorSavesAPaintedLevelWithItsTestedSolution()
        {
            const string Top = "tap Canvas/top/";
            using (var run = new HostRun("KamiLevelGenerator"))
            {
                // The toast is read straight from its Text component, because HostRun.Do only
                // checks that a command printed nothing.
                Text toast = run.Find("Canvas/top/toast").GetComponent<Text>();
                // Saving a level before its colours are saved is refused with a toast.
                run.Do(Top + "saveLevel");
                Assert.Equal("请先保存颜色", toast.text);

                run.Do(Top + "dropdownColors");
                // Item 1 of the colour dropdown loads the palette that GetColorListWithHolder(1)
                // returns; color[3] in the bottom bar showing palette[3] checks the two agree.
                run.Do(Top + "dropdownColors/Dropdown List/Item 1: 2");
                List<Color> palette = Resources.Load<KamiConfigs>("KamiConfigs").GetColorListWithHolder(1);
                Assert.Equal(palette[3], run.Find("Canvas/bottom/color[3]").GetComponent<Image>().color);
                run.Do("tap Canvas/bottom/color[1]");
                // fill paints every triangle with the picked colour 1, then colour 2 goes on the
                // triangles of blob.
                run.Do(Top + "fill");
                run.Do("tap Canvas/bottom/color[2]");
                // blob is items 130, 131, 159 and 160: rows 14 and 15 of columns 4 and 5.
                int[] blob = { 4 * 29 + 14, 4 * 29 + 15, 5 * 29 + 14, 5 * 29 + 15 };
                foreach (int n in blob) run.Do("tap KamiLevelGenerator/KamiItem(Clone)[" + n + "]");
                List<Color> colors = run.Find("KamiLevelGenerator").GetComponent<KamiLevelGenerator>().GetItemColors();
                Assert.Equal(blob, Enumerable.Range(0, colors.Count).Where(n => colors[n] == palette[2]));
                // 286 is the board's 290 triangles minus the four of blob.
                Assert.Equal(286, colors.Count(c => c == palette[1]));

                run.Do(Top + "saveColors");
                // With the colours saved, saving is still refused until the level has been tested.
                run.Do(Top + "saveLevel");
                Assert.Equal("请先进行测试", toast.text);
                run.Do(Top + "dropdownMode");
                run.Do(Top + "dropdownMode/Dropdown List/Item 1: 测试模式");
                run.Do("tap Canvas/bottom/color[1]");
                // In test mode colour 1 on the blob turns the whole board one colour, a one-move
                // solution.
                run.Do("tap KamiLevelGenerator/KamiItem(Clone)[" + blob[0] + "]");
                run.Do("wait 1.2");
                // The count is wrapped in markup, so the check looks for 1 between '>' and '<'.
                Assert.Contains(">1<", run.Find("Canvas/top/textSolveCount").GetComponent<Text>().text);
                run.Do(Top + "saveLevel");
                Assert.Equal("保存成功", toast.text);

                // The editor writes under the data folder that HostRun set as the persistent data
                // path.
                string saved = File.ReadAllText(Path.Combine(run.Folder, "data", "Kami_levels", "Kami_section_.json"));
                KamiLevelZip level = JsonUtility.FromJson<BaseLevelList<KamiLevelZip>>(saved).list.Single();
                Assert.Equal(1, level.ci);
                // h records the tested steps as colour,item; here one step, "1,130".
                Assert.Equal(new[] { "1," + blob[0] }, level.h);
                // cs holds one character per triangle, '2' exactly where the blob was painted.
                Assert.Equal(blob, Enumerable.Range(0, level.cs.Length).Where(n => level.cs[n] == '2'));

                run.Do(Top + "preview");
                run.Do("wait 1");
                // The preview opens on the one saved level.
                Assert.Equal("Level:1/1", run.Find("PreviewCanvas/top/textLevel").GetComponent<Text>().text);
            }
        }

        [Fact]
        public void ThePreviewBrowsesReordersDeletesAndPlaysTheSavedLevels()
        {
            const string Top = "PreviewCanvas/top/";
            // No scene yet: the saved-levels file is written first so KamiLevelPreview finds
            // section 1's five levels when it starts.
            using (var run = new HostRun(null))
            {
                string json;
                List<KamiLevelZip> levels = Section(1, out json);
                string file = Path.Combine(run.Folder, "data", "Kami_levels", "Kami_section_.json");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, json);
                Shell shell = Shell.Start("KamiLevelPreview");
                // Each command must print nothing; the whole screen comes back for the asserts.
                Func<string, string> Do = command => { Assert.Equal("", shell.Execute(command)); return Shell.Screen(); };
                // Saved rereads the file on every call and returns each level's cs, so asserts
                // check what reached disk.
                Func<List<string>> Saved = () => JsonUtility.FromJson<BaseLevelList<KamiLevelZip>>(File.ReadAllText(file)).list.Select(l => l.cs).ToList();

                // The preview opens on the last level.
                Assert.Contains("textLevel \"Level:5/5\"", Do("wait 0.5"));
                Do("tap " + Top + "quickDropdown");
                // Dropdown item 1, labelled 2, jumps to level 2, which has two moves.
                string screen = Do("tap " + Top + "quickDropdown/Dropdown List/Item 1: 2");
                Assert.Contains("textLevel \"Level:2/5\"", screen);
                Assert.Equal("2", Moves(screen));
                Assert.Contains("textLevel \"Level:1/5\"", Do("tap PreviewCanvas/bottom/prev"));
                Do("tap PreviewCanvas/bottom/next");

                // the second level takes the fifth's place and the fifth the second's
                Do("tap PreviewCanvas/bottom/order");
                Do("tap LevelOrderSetting(Clone)/orderDropdown");
                // Item 4, labelled 5, sends the shown level 2 to place 5; the two swap rather than
                // shift, so the saved order becomes levels 0, 4, 2, 3, 1.
                Do("tap LevelOrderSetting(Clone)/orderDropdown/Dropdown List/Item 4: 5");
                screen = Do("tap LevelOrderSetting(Clone)/ok");
                Assert.Contains("textLevel \"Level:5/5\"", screen);
                Assert.DoesNotContain("LevelOrderSetting", screen);
                Assert.Equal(new[] { levels[0].cs, levels[4].cs, levels[2].cs, levels[3].cs, levels[1].cs }, Saved());

                // Delete removes the shown level, the fifth place, which now holds the old level
                // 2.
                screen = Do("tap PreviewCanvas/bottom/delete");
                Assert.Contains("textLevel \"Level:4/4\"", screen);
                Assert.Equal(new[] { levels[0].cs, levels[4].cs, levels[2].cs, levels[3].cs }, Saved());

                Do("tap " + Top + "quickDropdown");
                screen = Do("tap " + Top + "quickDropdown/Dropdown List/Item 0: 1");
                Assert.Equal("1", Moves(screen));
                // On the one-move level 1 the hint points at colour 0, and colour 0 on (4, 14)
                // wins.
                screen = Do("tap PreviewCanvas/bottom/hint");
                Assert.Equal(At(screen, "color[0] <KamiColorToggle>"), At(screen, "hintArrow <KamiHintArrow>"));
                Do(Triangle(4, 14));
                Assert.Contains("textToast \"Success\"", Do("wait 3"));
            }
        }

        /// <summary>The preview's board with a built-in level, the colours of its palette in the menu's order.</summary>
        static KamiGame Board(HostRun run, int section, int level, out List<Color> menu)
        {
            string json;
            var game = run.Find("KamiGame").GetComponent<KamiGame>();
            // The compressed level is expanded for this game before being set on it.
            KamiLevel data = Kami.GameUtils.DecompressKamiLevel(Section(section, out json)[level], game);
            game.SetLevelData(data);
            // Each non-holder colour once, in order of first appearance among the triangles;
            // holderColor is the colour of locked triangles.
            menu = data.itemColors.Where(c => c != game.kamiConfigs.holderColor).Distinct().ToList();
            return game;
        }

        [Fact]
        public void AFillSpreadsOnlyOverSharedEdgesAndLeavesLockedTriangles()
        {
            using (var run = new HostRun("KamiLevelPreview"))
            {
                // Gives the preview scene time to start before its board is replaced.
                run.Do("wait 0.5");
                // two quadrants of one colour meet at a corner only: filling one leaves the other
                List<Color> menu;
                KamiGame game = Board(run, 2, 3, out menu);
                List<Color> before = game.GetItemColors();
                run.Do(Pick(0));
                // Triangle(2, 20) is item 2 * 29 + 20 = 78.
                run.Do(Triangle(2, 20));
                run.Do("wait 1.2");
                List<Color> after = game.GetItemColors();
                // Columns 0-4 from row 15 up, minus columns 3-4 at rows 15-18: item 78 (column 2,
                // row 20) is inside, item 3 * 29 + 16 = 103 (column 3, row 16) is not.
                Func<int, bool> topLeft = n => n / 29 <= 4 && n % 29 >= 15 && !(n / 29 >= 3 && n % 29 <= 18);
                // Every triangle of the tapped region takes menu[0]; every other triangle keeps
                // its colour from before.
                Assert.All(Enumerable.Range(0, 290), n => Assert.Equal(topLeft(n) ? menu[0] : before[n], after[n]));
                // Item 210 (column 7, row 7), in the quadrant that meets the filled one only at a
                // corner, keeps menu[1].
                Assert.Equal(menu[1], after[7 * 29 + 7]);

                // a locked triangle, or one of the picked colour, takes no move; one colour left besides the locked
                // ones wins
                game = Board(run, 1, 4, out menu);
                bool won = false;
                // won turns true when the game raises its success event.
                game.gameSuccessEvent += () => won = true;
                // Neither tap with the default colour takes a move, so the count stays at 3.
                run.Do(Triangle(9, 14));
                run.Do(Triangle(0, 14));
                run.Do("wait 1.2");
                Assert.Equal("3", run.Find(Colors + "title/textSolveCount").GetComponent<Text>().text);
                // 29 holder-coloured triangles, as many as one column holds.
                Assert.Equal(29, game.GetItemColors().Count(c => c == game.kamiConfigs.holderColor));
                foreach (string command in new[] { Pick(1), Triangle(4, 14), "wait 1.2", Pick(3), Triangle(2, 14), "wait 1.2", Pick(0), Triangle(2, 14), "wait 1.2" })
                    run.Do(command);
                // Three fills win, and the locked triangles still number 29 afterwards.
                Assert.True(won);
                Assert.Equal(29, game.GetItemColors().Count(c => c == game.kamiConfigs.holderColor));
            }
        }
    }
}
