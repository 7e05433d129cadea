/*
 * Plays NumberLink in two ways: a HostSession sends text commands (tap, drag, wait, screen) and
 * checks the printed screen, while HostRun with Shell starts the preview scene in the test's own
 * process so its components and events can be read directly. At turns a board cell into a screen
 * point, and Link and TapCell build drag commands from it; Solve derives a level's winning drags
 * from its stored hints. Preview writes the built-in first section where the preview scene reads
 * its levels, so it must run before the scene starts. Pairs reverses At to report the drawn lines
 * as cell pairs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using Newtonsoft.Json.Linq;
using NumberLink;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>NumberLink from Home (the two guide levels, play, hint, reset, skip) and its level preview, played through
    /// the program's screen and pointer; the line rules and the win check.</summary>
    public class NumberLinkTests
    {
        const string Home = "HawkMain/CanvasRoot/HomeView/";
        const string Game = "HawkMain/CanvasRoot/GameView/";
        /// <summary>
        /// A whole command rather than a path, so it is passed to Do as it is.
        /// </summary>
        const string Next = "tap HawkMain/CanvasRoot/LevelSettleMentView/btnNext";

        /// <summary>
        /// Returns the parsed levels and also hands back the raw text, so that Preview can save it
        /// unchanged and the preview test can compare the saved levels with the originals.
        /// </summary>
        static List<NumberLinkLevel> Section(int section, out string json)
        {
            json = BlocksTests.SectionText("numberlink_" + section + ".txt");
            return JsonUtility.FromJson<NumberLinkLevelList>(json).list;
        }

        /// <summary>The screen point of a board cell (column x from the left, row y from the top): the board's cells
        /// fill 960 px from the corner at 60,1440.</summary>
        static string At(int size, int x, int y)
        {
            // Rows count upward from the bottom edge at y 1440, so row 0 is the top row. On a 5×5
            // board a cell is 192 px, and cell (2,0) maps to 60 + 2.5·192 = 540 and 1440 − 0.5·192
            // = 1344, which is where the second guide's hand is expected. InvariantCulture keeps
            // the decimal point a dot on any machine locale.
            float cell = 960f / size;
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", 60 + (x + 0.5f) * cell, 1440 - (y + 0.5f) * cell);
        }

        /// <summary>
        /// One drag adds one line between the two numbers. A second drag over the same pair doubles
        /// the line, and a third removes both.
        /// </summary>
        static string Link(int size, int x1, int y1, int x2, int y2) { return "drag " + At(size, x1, y1) + " " + At(size, x2, y2); }

        /// <summary>
        /// A drag that starts and ends in the same cell acts as a tap there. The tests use it on an
        /// empty cell that a line crosses, to remove that line.
        /// </summary>
        static string TapCell(int size, int x, int y) { return "drag " + At(size, x, y) + " " + At(size, x, y); }

        /// <summary>The drags that draw a level's solution: each number's lines to the right and down.</summary>
        static string[] Solve(NumberLinkLevel level)
        {
            int n = level.size;
            // Keys each number by the same (index / n, index % n) split that is used below for its
            // x and y. This lets the walk find the next number in a direction.
            var numbers = level.hints.ToDictionary(h => (h.index / n, h.index % n));
            var drags = new List<string>();
            foreach (NumberValue number in level.hints)
            {
                // The hint index is split as index / n for x and index % n for y, the pair that At
                // takes as column and row.
                int x = number.index / n, y = number.index % n;
                // Only right and down are followed, so each line is drawn once, from its left or
                // upper end.
                foreach (var (dx, dy, dir) in new[] { (1, 0, Direction.Right), (0, 1, Direction.Bottom) })
                {
                    if (number.GetValue(dir) == 0) continue;
                    int tx = x + dx, ty = y + dy;
                    // Skips empty cells until it reaches the first number in that direction, which
                    // is the one the line ends on.
                    while (!numbers.ContainsKey((tx, ty))) { tx += dx; ty += dy; }
                    // GetValue gives the number of lines on that side. A value of 2 adds the same
                    // drag twice, which makes a double line.
                    for (int i = 0; i < number.GetValue(dir); i++) drags.Add(Link(n, x, y, tx, ty));
                }
            }
            return drags.ToArray();
        }

        /// <summary>
        /// Counts each line object on the screen. The optional "[n]" covers the index that follows
        /// a repeated name.
        /// </summary>
        static int Lines(string screen) { return Regex.Matches(screen, @"LineItem\(Clone\)(\[\d+\])? <").Count; }

        /// <summary>
        /// A failed match yields an empty group value, so a screen with no message gives "".
        /// </summary>
        static string Message(string screen) { return Regex.Match(screen, "textMessage \"([^\"]*)\"").Groups[1].Value; }

        /// <summary>A player for whom NumberLink (unlocked at player level 2) is open: a first run saves a new player, whose
        /// level is set to 2 in the saved data before the next start, which unlocks the games up to the player's level.</summary>
        static HostSession Unlocked()
        {
            string folder = HostProcess.NewPlayer();
            HostProcess.EditGameData(folder, data => data["player"]["level"] = 2);
            return new HostSession(folder);
        }

        /// <summary>The two guide levels played: link the two pairs; remove the guide's second line, link twice.</summary>
        static void PlayTheGuides(HostSession s)
        {
            // The first guide's two links on the 3×3 board, then the second guide's moves: a tap
            // that removes one of its lines, and the same link twice.
            s.Do("wait 6", "tap " + Home + "group/NUMBERLINK", "wait 2", Link(3, 0, 0, 2, 0), Link(3, 2, 0, 2, 2), "wait 2", Next, "wait 2");
            s.Do(TapCell(5, 2, 0), Link(5, 4, 0, 4, 4), Link(5, 4, 0, 4, 4), "wait 2");
        }

        [Fact]
        public void ANewPlayerIsGuidedThroughTwoLevelsThenPlaysTheThirdToSettlement()
        {
            using (HostSession s = Unlocked())
            {
                string screen = s.Do("wait 6", "tap " + Home + "group/NUMBERLINK", "wait 2", "screen");
                Assert.Contains("txtLevel \"Novice 1 - 1\"", screen);
                Assert.Contains("btnSkip [button]", screen);
                Assert.Equal("Slide to link two numbers", Message(screen));
                Assert.Contains("GuideHand(Clone) [sprite finger-", screen);
                Assert.Equal(new[] { "1", "2", "1" }, Regex.Matches(screen, "NumberItem\\(Clone\\)\\[\\d\\] \\[image numberlink-number\\]\n +Text \"(\\d)\"").Select(m => m.Groups[1].Value));
                // the guide leaves only its line's two numbers free
                Assert.Equal(0, Lines(s.Do(Link(3, 2, 0, 2, 2), "screen")));
                Assert.Equal(1, Lines(s.Do(Link(3, 0, 0, 2, 0), "screen")));
                // The guide's second link completes the level, which leads to the settlement
                // screen.
                screen = s.Do(Link(3, 2, 0, 2, 2), "wait 2", "screen");
                Assert.Contains("LevelSettleMentView <LevelSettlementView>", screen);
                Assert.Contains("txtExp \"+10 xp\"", screen);

                // the second guide draws one line too many and taps it: a tap on the line removes one
                screen = s.Do(Next, "wait 2", "screen");
                Assert.Contains("txtLevel \"Novice 1 - 2\"", screen);
                Assert.Equal(2, Lines(screen));
                Assert.Equal("Tap a line to remove it", Message(screen));
                Assert.Matches(@"GuideHand\(Clone\)[^\n]* @540,1344", screen);
                // During the second guide a new line is refused until the guide's tap has been
                // made.
                Assert.Equal(2, Lines(s.Do(Link(5, 4, 0, 4, 4), "screen")));
                screen = s.Do(TapCell(5, 2, 0), "wait 1", "screen");
                Assert.Equal(1, Lines(screen));
                Assert.Equal("", Message(screen));
                screen = s.Do(Link(5, 4, 0, 4, 4), Link(5, 4, 0, 4, 4), "wait 2", "screen");
                // The game view also shows a txtLevel, so the search starts at the settlement view
                // so that only the settlement's title is checked.
                Assert.Contains("txtLevel \"Novice 1 - 2\"", screen.Substring(screen.IndexOf("LevelSettleMentView <")));

                string json;
                // Levels are counted from 0, so index 2 is "Novice 1 - 3".
                NumberLinkLevel level = Section(1, out json)[2];
                screen = s.Do(Next, "wait 2", "screen");
                Assert.Contains("txtLevel \"Novice 1 - 3\"", screen);
                Assert.DoesNotContain("btnSkip", screen);
                Assert.DoesNotContain("[sprite finger", screen);
                screen = s.Do(Solve(level).Concat(new[] { "wait 2", "screen" }).ToArray());
                Assert.Contains("LevelSettleMentView <LevelSettlementView>", screen);
                // The five lines drawn by Solve remain on the board under the settlement.
                Assert.Equal(5, Lines(screen));
            }
        }

        [Fact]
        public void SkipEndsTheGuide()
        {
            using (HostSession s = Unlocked())
            {
                s.Do("wait 6", "tap " + Home + "group/NUMBERLINK", "wait 2");
                string screen = s.Do("tap " + Game + "btnSkip", "wait 1", "screen");
                Assert.DoesNotContain("btnSkip", screen);
                Assert.Contains("btnHint [button]", screen);
                Assert.Equal("", Message(screen));
                Assert.DoesNotContain("[sprite finger", screen);
                // The drag that the guide refused at the start now draws a line.
                Assert.Equal(1, Lines(s.Do(Link(3, 2, 0, 2, 2), "wait 2", "screen")));
            }
        }

        [Fact]
        public void HintAddsASolutionLineThatStaysAndResetKeepsIt()
        {
            using (HostSession s = Unlocked())
            {
                PlayTheGuides(s);
                // the third level: numbers at (2,0) (4,0) (0,2) (4,2) (2,4) (4,4); the solution's first line is (0,2)-(4,2)
                string screen = s.Do(Next, "wait 2", Link(5, 2, 0, 2, 4), "tap " + Game + "buttons/btnHint", "wait 1", "screen");
                Assert.Contains("txtGold \"220\"", screen);
                Assert.Equal(2, Lines(screen));
                Assert.Equal("Lines cannot cross", Message(screen));

                // The tap at (2,3) removes the player's line. The tap at (1,2), on the hint's
                // line, leaves it in place, so one line remains.
                screen = s.Do(TapCell(5, 2, 3), TapCell(5, 1, 2), "screen");
                Assert.Equal(1, Lines(screen));
                Assert.Equal("", Message(screen));
                Assert.Equal(2, Lines(s.Do(Link(5, 4, 0, 4, 2), "screen")));
                // Reset removes the player's line again and keeps the hint's line.
                Assert.Equal(1, Lines(s.Do("tap " + Game + "buttons/btnReset", "wait 1", "screen")));

                // These four links, added to the hint's line, make up the level's solution.
                screen = s.Do(Link(5, 4, 0, 4, 2), Link(5, 2, 0, 4, 0), Link(5, 4, 2, 4, 4), Link(5, 2, 4, 4, 4), "wait 2", "screen");
                Assert.Contains("LevelSettleMentView <LevelSettlementView>", screen);
            }
        }

        /// <summary>The preview scene on the built-in first section, saved as the preview's level file; the level picked in
        /// its list (none: the last, as it starts).</summary>
        static Shell Preview(HostRun run, out string file, int level = -1)
        {
            string json;
            Section(1, out json);
            // The preview reads its levels from this file under the run's data folder, so the file
            // is written before Shell.Start.
            file = Path.Combine(run.Folder, "data", "NumberLink_levels", "NumberLink_section_.json");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, json);
            Shell shell = Shell.Start("NumberLinkPreviewController");
            // Execute returns "" when a command succeeds, and every call in these tests asserts
            // that.
            Assert.Equal("", shell.Execute("wait 0.5"));
            if (level >= 0)
            {
                Assert.Equal("", shell.Execute("tap PreviewCanvas/top/quickDropdown"));
                // Dropdown items are named "Item i: i+1", so level 0 is "Item 0: 1".
                Assert.Equal("", shell.Execute("tap PreviewCanvas/top/quickDropdown/Dropdown List/Item " + level + ": " + (level + 1)));
            }
            return shell;
        }

        [Fact]
        public void ThePreviewBrowsesJumpsReordersDeletesAndPlaysTheSavedLevels()
        {
            const string Top = "PreviewCanvas/top/";
            using (var run = new HostRun(null))
            {
                string file, json;
                List<NumberLinkLevel> levels = Section(1, out json);
                Shell shell = Preview(run, out file);
                // Runs one command, requires that it succeeds, and returns the screen after it.
                Func<string, string> Do = command => { Assert.Equal("", shell.Execute(command)); return Shell.Screen(); };
                // Maps each saved level to its position in the original list by comparing their
                // JSON. A level that is not found gives -1.
                Func<List<int>> Saved = () => JsonUtility.FromJson<NumberLinkLevelList>(File.ReadAllText(file)).list.Select(l => levels.FindIndex(o => JsonUtility.ToJson(o) == JsonUtility.ToJson(l))).ToList();

                string screen = Shell.Screen();
                // The preview opens on the last level, and it draws one NumberItem for each hint.
                Assert.Contains("textLevel \"Level:5/5\"", screen);
                Assert.Equal(levels[4].hints.Length, Regex.Matches(screen, "NumberItem").Count);
                Assert.Contains("textLevel \"Level:4/5\"", Do("tap PreviewCanvas/bottom/prev"));
                Do("tap " + Top + "quickDropdown");
                Assert.Contains("textLevel \"Level:1/5\"", Do("tap " + Top + "quickDropdown/Dropdown List/Item 0: 1"));

                // the first level and the third change places
                Do("tap PreviewCanvas/bottom/order");
                Do("tap PreviewCanvas/settingPanel/orderDropdown");
                // With level 1 shown, choosing position 3 and confirming swaps it with level 3, so
                // the saved order becomes 2,1,0,3,4 and the view follows the moved level to 3.
                Do("tap PreviewCanvas/settingPanel/orderDropdown/Dropdown List/Item 2: 3");
                screen = Do("tap PreviewCanvas/settingPanel/ok");
                Assert.Contains("textLevel \"Level:3/5\"", screen);
                Assert.DoesNotContain("settingPanel", screen);
                Assert.Equal(new[] { 2, 1, 0, 3, 4 }, Saved());

                // Delete removes the shown level (original 0). The view stays at position 3 of the
                // 4 that remain.
                Assert.Contains("textLevel \"Level:3/4\"", Do("tap PreviewCanvas/bottom/delete"));
                Assert.Equal(new[] { 2, 1, 3, 4 }, Saved());

                Do("tap " + Top + "quickDropdown");
                Do("tap " + Top + "quickDropdown/Dropdown List/Item 0: 1");
                // After the swap and the delete, the first level is original level 2, so its
                // solution wins.
                foreach (string drag in Solve(levels[2])) Do(drag);
                Assert.Contains("textToast \"Success\"", Do("wait 0.5"));

                // its Back loads the level editor's scene, which is not in the project: the preview stays
                Do("tap PreviewCanvas/bottom/back");
                // The failed scene load is only logged, and the preview keeps showing level 1 of
                // 4.
                Assert.Contains("Scene 'NumberLinkLevelGenerator' couldn't be loaded", string.Join("\n", UnityEngine.Debug.Errors));
                Assert.Contains("textLevel \"Level:1/4\"", Do("wait 0.5"));
            }
        }

        /// <summary>The lines on the board as "x1,y1-x2,y2" cell pairs, one entry per line.</summary>
        static List<string> Pairs(int size)
        {
            float cell = 960f / size;
            // Reverses At for a line end. With a cell of 192, a point at x 540 gives 480/192 − 0.5
            // = 2.
            Func<Vector3, string> Cell = world =>
            {
                Vector3 p = Camera.main.WorldToScreenPoint(world);
                return Mathf.RoundToInt((p.x - 60) / cell - 0.5f) + "," + Mathf.RoundToInt((1440 - p.y) / cell - 0.5f);
            };
            // The list is sorted, so creation order does not matter. A double line appears as two
            // equal entries.
            return UnityEngine.Object.FindObjectsOfType<LineItem>().Select(l => Cell(l.lineRenderer.GetPosition(0)) + "-" + Cell(l.lineRenderer.GetPosition(1))).OrderBy(p => p).ToList();
        }

        [Fact]
        public void ALineIsAddedDoubledRemovedByAThirdOrATapAndNeverCrossesOrPassesANumber()
        {
            using (var run = new HostRun(null))
            {
                Shell shell = Preview(run, out _, 2);
                Func<string, List<string>> Do = command => { Assert.Equal("", shell.Execute(command)); return Pairs(5); };

                // Level 2, the third level: the first drag adds a line, the reverse drag doubles
                // it, and the same drag again removes both.
                Assert.Equal(new[] { "4,0-4,2" }, Do(Link(5, 4, 0, 4, 2)));
                Assert.Equal(new[] { "4,0-4,2", "4,0-4,2" }, Do(Link(5, 4, 2, 4, 0)));
                Assert.Empty(Do(Link(5, 4, 0, 4, 2)));
                // a drag past (4,2) to (4,4) links the nearer number only
                Assert.Equal(new[] { "4,0-4,2" }, Do(Link(5, 4, 0, 4, 4)));
                Assert.Empty(Do(TapCell(5, 4, 1)));

                // (2,0)-(2,4) passes between (0,2) and (4,2): no line across it, from either side
                Assert.Equal(new[] { "2,0-2,4" }, Do(Link(5, 2, 0, 2, 4)));
                // The horizontal line would cross the vertical one, so it is refused from either
                // end.
                Assert.Equal(new[] { "2,0-2,4" }, Do(Link(5, 0, 2, 4, 2)));
                Assert.Equal(new[] { "2,0-2,4" }, Do(Link(5, 4, 2, 0, 2)));
                // The tap at (2,1) removes the vertical line, after which the horizontal one can
                // be drawn.
                Assert.Empty(Do(TapCell(5, 2, 1)));
                Assert.Equal(new[] { "0,2-4,2" }, Do(Link(5, 0, 2, 4, 2)));
            }
        }

        [Fact]
        public void ALevelIsWonWhenEveryNumberHasItsLinesAndAllAreLinked()
        {
            using (var run = new HostRun(null))
            {
                Shell shell = Preview(run, out _, 3);
                var game = UnityEngine.Object.FindObjectOfType<NumberLinkGame>();
                var messages = new List<GameMessage>();
                int wins = 0;
                game.onGameMessage.AddListener(messages.Add);
                game.onGameSuccess.AddListener(() => wins++);
                // Runs the commands, then waits 0.1 so the messages and wins they raise are
                // recorded before the asserts.
                Action<string[]> Do = commands => { foreach (string c in commands) Assert.Equal("", shell.Execute(c)); shell.Execute("wait 0.1"); };

                // numbers 2 (0,0), 3 (4,0), 2 (0,2), 2 (2,2), 2 (2,4), 3 (4,4): every count met by two groups
                string[] twoGroups = { Link(5, 0, 0, 4, 0), Link(5, 0, 0, 4, 0), Link(5, 0, 2, 2, 2), Link(5, 0, 2, 2, 2), Link(5, 2, 4, 4, 4), Link(5, 2, 4, 4, 4), Link(5, 4, 0, 4, 4) };
                // Each number's count is met, but the lines form two groups that are not joined,
                // {(0,0),(4,0),(4,4),(2,4)} and {(0,2),(2,2)}, so the only message is
                // NumberNotAllLinked.
                Do(twoGroups);
                Assert.Equal(new[] { GameMessage.NumberNotAllLinked }, messages);
                // (0,0) now has three lines against its 2.
                Do(new[] { Link(5, 0, 0, 0, 2) });
                Assert.Equal(GameMessage.LineLimitExceeded, messages.Last());

                // one line less on each double, one more from (4,0) to (4,4) and (2,2) to (2,4): the solution
                Do(new[] { TapCell(5, 2, 0), TapCell(5, 1, 2), TapCell(5, 3, 4), Link(5, 4, 0, 4, 4) });
                Assert.Equal(0, wins);
                // This link gives (2,2) and (2,4) their second line and joins the groups, so the
                // message is None and exactly one win is raised.
                Do(new[] { Link(5, 2, 2, 2, 4) });
                Assert.Equal(GameMessage.None, messages.Last());
                Assert.Equal(1, wins);
            }
        }
    }
}
