/*
 * Drives the running Flow game through a HostSession, which takes text commands ("tap", "drag",
 * "wait", "screen") and returns the printed screen tree, and checks the guide, hint, reset, paths
 * cutting through each other, the unfilled-cells tip and settlement. Helpers turn Graph paths into
 * drag commands, parse screen text into sorted cell-to-colour maps with regexes, and build
 * expected maps with Paint, so expected and actual can be compared with Assert.Equal. The level
 * generator tests drive the generator scene through a HostRun and read the VertexUI components
 * directly. Drawn finds each path from a start cell and follows the vertices' next links to build
 * the path, and the tests compare these paths with the lines that save writes to data.txt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Flow from Home (the guide, paths, hint, reset, the unfilled-cells tip, settlement) and its level generator,
    /// played through the program's screen and pointer.</summary>
    public class FlowTests
    {
        const string Home = "HawkMain/CanvasRoot/HomeView/group/";
        const string Game = "HawkMain/CanvasRoot/GameView/";
        /// <summary>
        /// Board is joined with a cell's number to name that cell, e.g. "Canvas/UIGroup/7".
        /// </summary>
        const string Board = "Canvas/UIGroup/";
        // the guide level (Novice 1 - 1): red 0-22, green 4-9, blue 10-11, yellow 13-18
        const string Red = "FF0000", Green = "008C00", Blue = "0000FF", Yellow = "EDED00";

        /// <summary>A built-in level with its solution, read as the game reads its section file.</summary>
        static Graph Level(int section, int level)
        {
            // The section file is split on '\n' and the line at index level is parsed, so level 0
            // is the first line; the Graph's answer holds the solution paths.
            return Graph.fromString(BlocksTests.SectionText("flow_" + section + ".txt").Split('\n')[level]);
        }

        static string Drag(params object[] cells)
        {
            // All cells go into one drag command, in order: Drag(4, 3, 8, 9) gives "drag
            // Canvas/UIGroup/4 Canvas/UIGroup/3 Canvas/UIGroup/8 Canvas/UIGroup/9".
            return "drag " + string.Join(" ", cells.Select(c => Board + c));
        }

        static string Drag(Graph.Path path)
        {
            // A vertex's name is its cell number as text, so it names the cell as an int would.
            return Drag(path.path.Select(v => (object)v.name).ToArray());
        }

        /// <summary>The cells whose child (Cover: the path over it, unfill: its shine) shows, with its colour.</summary>
        static SortedDictionary<int, string> Cells(string screen, string child)
        {
            var cells = new SortedDictionary<int, string>();
            // A cell is a line of four spaces, its number, " <VertexUI> @" and a position; its
            // children are the following lines indented six spaces, which group 2 captures.
            foreach (Match m in Regex.Matches(screen, @"^    (\d+) <VertexUI> @\S+\n((?:      .*\n)*)", RegexOptions.Multiline))
            {
                // Only a child line that starts with the exact child name followed by " [#colour]"
                // counts; a cell whose block has no such line is left out of the map.
                Match c = Regex.Match(m.Groups[2].Value, "^      " + child + @" \[#(\w+)\]", RegexOptions.Multiline);
                // Keys are parsed as ints so the SortedDictionary orders 2 before 10, the same
                // order Paint's keys take.
                if (c.Success) cells[int.Parse(m.Groups[1].Value)] = c.Groups[1].Value;
            }
            return cells;
        }

        static SortedDictionary<int, string> Paint(params object[] colourThenCells)
        {
            var cells = new SortedDictionary<int, string>();
            // A string sets the colour for the ints after it: Paint(Red, 0, 22, Green, 4, 9) gives
            // {0: Red, 4: Green, 9: Green, 22: Red}. An int before any string gets a null colour,
            // and a repeated cell keeps the later colour.
            string colour = null;
            foreach (object o in colourThenCells)
                if (o is string) colour = (string)o;
                else cells[(int)o] = colour;
            return cells;
        }

        static SortedDictionary<int, string> Paint(string colour, params Graph.Path[] paths)
        {
            // Every cell of every path given gets the same colour; tests that pass several paths
            // compare only the keys.
            return Paint(new object[] { colour }.Concat(paths.SelectMany(p => p.path).Select(v => (object)int.Parse(v.name))).ToArray());
        }

        static Vector2 Point(Match m)
        {
            // Group 1 is x and group 2 is y, both parsed from signed whole numbers.
            return new Vector2(float.Parse(m.Groups[1].Value), float.Parse(m.Groups[2].Value));
        }

        /// <summary>Watches the guide hand for four seconds: true when it is seen on the path's first and last cells and
        /// everywhere else on the path between them.</summary>
        static bool HandGoesAlong(HostSession s, Graph.Path path)
        {
            var seen = new List<Vector2>();
            string screen = null;
            // Forty rounds of "wait 0.1" make the four seconds; each screen on which the hand
            // shows adds its position.
            for (int i = 0; i < 40; i++)
            {
                screen = s.Do("wait 0.1", "screen");
                Match hand = Regex.Match(screen, @"Hand\(Clone\) \[sprite finger-\w+\] <GuideHand> @(-?\d+),(-?\d+)");
                if (hand.Success) seen.Add(Point(hand));
            }
            // The positions of the path's cells are read from the last screen taken.
            List<Vector2> cells = path.path.Select(v => Point(Regex.Match(screen, "^    " + v.name + @" <VertexUI> @(\d+),(\d+)$", RegexOptions.Multiline))).ToList();
            // off(p, i) is the distance from p to the segment between cells i and i + 1: p is
            // projected onto the segment with t clamped to [0, 1]. For a = (0,0), b = (10,0) and p
            // = (4,1), t = 0.4, the closest point is (4,0), and the distance is 1, which is under
            // 2.
            Func<Vector2, int, float> off = (p, i) =>
            {
                Vector2 a = cells[i], b = cells[i + 1];
                float t = Mathf.Clamp01(Vector2.Dot(p - a, b - a) / (b - a).sqrMagnitude);
                return (p - (a + (b - a) * t)).magnitude;
            };
            // The ends must appear among the seen positions exactly; every other seen point needs
            // only to lie within 2 units of some segment. A hand never seen fails on the first
            // check.
            return seen.Contains(cells.First()) && seen.Contains(cells.Last())
                && seen.All(p => Enumerable.Range(0, cells.Count - 1).Any(i => off(p, i) < 2f));
        }

        [Fact]
        public void ANewPlayerIsGuidedAlongEachPathThenPlaysTheNextLevel()
        {
            Graph level = Level(1, 0);
            using (var s = new HostSession(HostProcess.NewFolder()))
            {
                string screen = s.Do("wait 6", "tap " + Home + "FLOW", "wait 2", "screen");
                Assert.Contains("txtLevel \"Novice 1 - 1\"", screen);
                Assert.Contains("btnSkip [button]", screen);
                // colorPair marks only the pair ends: two cells for each colour.
                Assert.Equal(Paint(Red, 0, 22, Green, 4, 9, Blue, 10, 11, Yellow, 13, 18), Cells(screen, "colorPair"));

                // the hand goes along the first path; a drag along another path is refused
                Assert.True(HandGoesAlong(s, level.answer[0]));
                // The second path is refused while the guide points at the first, so no cell gets
                // a Cover.
                Assert.Empty(Cells(s.Do(Drag(level.answer[1]), "screen"), "Cover"));
                screen = s.Do(Drag(level.answer[0]), "screen");
                // The guide's first answer path is drawn in green, so the answer order is not the
                // colour order listed above.
                Assert.Equal(Paint(Green, level.answer[0]), Cells(screen, "Cover"));
                Assert.True(HandGoesAlong(s, level.answer[1]));

                // The remaining paths are drawn in answer order, and the last one joins every
                // pair.
                foreach (Graph.Path path in level.answer.Skip(1)) s.Do(Drag(path));
                screen = s.Do("wait 2", "screen");
                Assert.Contains("LevelSettleMentView <LevelSettlementView>", screen);
                Assert.Contains("txtExp \"+10 xp\"", screen);

                screen = s.Do("tap HawkMain/CanvasRoot/LevelSettleMentView/btnNext", "wait 2", "screen");
                Assert.Contains("txtLevel \"Novice 1 - 2\"", screen);
                Assert.DoesNotContain("btnSkip", screen);
                // The next level's pair ends are the first and last cells of its answer paths,
                // sorted to match the order of Cells' keys; this level has no skip button.
                Assert.Equal(Level(1, 1).answer.SelectMany(p => new[] { p.path.First(), p.path.Last() }).Select(v => int.Parse(v.name)).OrderBy(n => n),
                    Cells(screen, "colorPair").Keys);
                Assert.Empty(Cells(screen, "Cover"));
            }
        }

        [Fact]
        public void HintDrawsTheNextPathAndLocksItAndResetKeepsIt()
        {
            Graph level = Level(1, 1);
            using (var s = new HostSession(HostProcess.NewFolder()))
            {
                s.Do("wait 6", "tap " + Home + "FLOW", "wait 2");
                foreach (Graph.Path path in Level(1, 0).answer) s.Do(Drag(path));
                s.Do("wait 2", "tap HawkMain/CanvasRoot/LevelSettleMentView/btnNext", "wait 2");

                // One hint leaves 220 gold, covers the cells of the first answer path and adds two
                // FlowHint clones.
                string screen = s.Do("tap " + Game + "buttons/btnHint", "wait 1", "screen");
                Assert.Contains("txtGold \"220\"", screen);
                Assert.Equal(Paint(Red, level.answer[0]).Keys, Cells(screen, "Cover").Keys);
                Assert.Equal(2, Regex.Matches(screen, @"FlowHint\(Clone\)").Count);
                // the hinted path does not give way to a drag from its end
                s.Do(Drag(level.answer[0].path[0].name, level.answer[0].path[1].name));
                Assert.Equal(Paint(Red, level.answer[0]).Keys, Cells(s.Do("screen"), "Cover").Keys);

                s.Do(Drag(level.answer[1]));
                Assert.Equal(Paint(Red, level.answer[0], level.answer[1]).Keys, Cells(s.Do("screen"), "Cover").Keys);
                // Reset clears the drawn second path but keeps the hinted one, together with both
                // of its FlowHint clones.
                screen = s.Do("tap " + Game + "buttons/btnReset", "wait 1", "screen");
                Assert.Equal(Paint(Red, level.answer[0]).Keys, Cells(screen, "Cover").Keys);
                Assert.Equal(2, Regex.Matches(screen, @"FlowHint\(Clone\)").Count);
            }
        }

        /// <summary>A new player's run in the guide level, the guide skipped: every path may be drawn.</summary>
        static HostSession GuideSkipped()
        {
            var s = new HostSession(HostProcess.NewFolder());
            // The caller owns the returned session and must dispose of it.
            s.Do("wait 6", "tap " + Home + "FLOW", "wait 2", "tap " + Game + "btnSkip", "wait 1");
            return s;
        }

        [Fact]
        public void APathCutsThroughAnotherThatComesBackOnRetreatAndStopsOnItsPair()
        {
            using (HostSession s = GuideSkipped())
            {
                // Green takes 4, 3, 8, 9, so red's drag below runs into it.
                s.Do(Drag(4, 3, 8, 9));
                // red through green's 3 and 8 and back: green has its cells again
                string screen = s.Do(Drag(0, 1, 2, 3, 8, 3, 2), "screen");
                Assert.Equal(Paint(Red, 0, 1, 2, Green, 4, 3, 8, 9), Cells(screen, "Cover"));
                // let go across green: green keeps its end, the cell cut off from it is empty
                screen = s.Do(Drag(0, 1, 2, 3, 8), "screen");
                Assert.Equal(Paint(Red, 0, 1, 2, 3, 8, Green, 4), Cells(screen, "Cover"));

                // yellow stops on its pair (17 after it stays empty); blue let go next to its pair joins it
                screen = s.Do(Drag(13, 14, 19, 24, 23, 18, 17), Drag(11, 16, 21, 20, 15), "screen");
                Assert.Equal(Paint(Red, 0, 1, 2, 3, 8, Green, 4, Yellow, 13, 14, 19, 24, 23, 18, Blue, 11, 16, 21, 20, 15, 10),
                    Cells(screen, "Cover"));
                // Red and green are still not joined, so there is no settlement.
                Assert.DoesNotContain("LevelSettleMentView", screen);
            }
        }

        [Fact]
        public void EveryPairJoinedWithCellsLeftShowsTheTipOnceAndTheEmptyCellsShine()
        {
            // These are the cells the four short paths below leave uncovered.
            int[] empty = { 3, 5, 6, 8, 14, 15, 16, 19, 20, 21, 23, 24 };
            using (HostSession s = GuideSkipped())
            {
                // Red's path goes last and joins the last pair while the cells above stay empty.
                string screen = s.Do(Drag(4, 9), Drag(11, 10), Drag(13, 18), Drag(0, 1, 2, 7, 12, 17, 22), "wait 1", "screen");
                Assert.Contains("FlowUnfillTipView <FlowUnfillTipView>\n      txtTip \"Condition: fill every cell\" <MultiText>", screen);
                Assert.Equal(empty, Cells(screen, "unfill").Keys);
                Assert.DoesNotContain("LevelSettleMentView", screen);

                // OK closes the tip, and the empty cells stop shining.
                screen = s.Do("tap HawkMain/CanvasRoot/FlowUnfillTipView/btnOk", "wait 3", "screen");
                Assert.DoesNotContain("FlowUnfillTipView", screen);
                Assert.Empty(Cells(screen, "unfill"));
                // joined again: the cells shine again, the tip does not come back
                screen = s.Do(Drag(0, 1, 2, 7, 12, 17, 22), "wait 1", "screen");
                Assert.Equal(empty, Cells(screen, "unfill").Keys);
                Assert.DoesNotContain("FlowUnfillTipView", screen);
            }
        }

        // ---------- the level generator ----------

        static void Generate(HostRun run, int size, int pairs)
        {
            // Opens the panel, types the board's column count and pair count, and confirms.
            run.Do("tap Canvas/generate");
            run.Do("type Canvas/writePanel/columCount " + size);
            run.Do("type Canvas/writePanel/pairCount " + pairs);
            run.Do("tap Canvas/writePanel/ok");
            // Polls every 0.5 s while genLoading exists, at most 600 times (300 s), then carries
            // on either way.
            for (int i = 0; i < 600 && Host.Shell.Find("Canvas/genLoading") != null; i++) run.Do("wait 0.5");
            run.Do("wait 0.5"); // the solution is drawn 0.1 s after the board
        }

        static List<VertexUI> BoardCells(HostRun run)
        {
            Transform board = run.Find("Canvas/UIGroup").transform;
            // Index i is the board's child i, so in a 3 by 3 board index 8 is the last cell.
            return Enumerable.Range(0, board.childCount).Select(i => board.GetChild(i).GetComponent<VertexUI>()).ToList();
        }

        /// <summary>The paths drawn on the generator's board, each as its cells joined by '&amp;', when every cell is covered.</summary>
        static string[] Drawn(HostRun run)
        {
            List<VertexUI> cells = BoardCells(run);
            // Fails with the cell's name unless every cell has its Cover showing and is no longer
            // reachable.
            Assert.All(cells, c => Assert.True(c.Cover.gameObject.activeSelf && !c.vertex.reachable, "cell " + c.name + " is empty"));
            var paths = new List<string>();
            // A path starts at a cell whose vertex has a target and no head; the loop follows next
            // from there to the path's end.
            foreach (VertexUI cell in cells.Where(c => c.vertex.target != null && c.vertex.head == null))
            {
                var names = new List<string>();
                for (Graph.Vertex v = cell.vertex; v != null; v = v.next) names.Add(v.name);
                paths.Add(string.Join("&", names));
            }
            // Sorted so that paths from the board and paths from the saved line compare regardless
            // of order.
            return paths.OrderBy(p => p).ToArray();
        }

        static string Label(string button)
        {
            // A button's label is the Text on its child named Text.
            return Host.Shell.Find("Canvas/" + button + "/Text").GetComponent<Text>().text;
        }

        static void Tap(HostRun run, params int[] cells)
        {
            // Each cell gets its own tap command, in the order given.
            foreach (int cell in cells) run.Do("tap " + Board + cell);
        }

        /// <summary>Taps a mode's button again (完成): the board is solved and drawn, the button shows its label again.</summary>
        static string[] Finish(HostRun run, string button, string label)
        {
            run.Do("tap Canvas/" + button);
            run.Do("wait 0.5");
            // The label comes back once the mode is finished.
            Assert.Equal(label, Label(button));
            return Drawn(run);
        }

        [Fact]
        public void TheGeneratorShowsASolvedBoardOfTheSizeAndPairsTypedAndSaveAppendsItsLine()
        {
            using (var run = new HostRun("flow"))
            {
                // A 5 by 5 board with 4 pairs: 25 cells and 4 paths.
                Generate(run, 5, 4);
                string[] first = Drawn(run);
                Assert.Equal(25, BoardCells(run).Count);
                Assert.Equal(4, first.Length);
                run.Do("tap Canvas/save");
                Generate(run, 6, 5);
                string[] second = Drawn(run);
                Assert.Equal(36, BoardCells(run).Count);
                Assert.Equal(5, second.Length);
                run.Do("tap Canvas/save");

                // Each save appends one line, so two saves give two lines.
                string[] lines = File.ReadAllLines(Path.Combine(run.Folder, "data.txt"));
                Assert.Equal(2, lines.Length);
                Assert.StartsWith("0|5,", lines[0]);
                // Substring(4) drops the four-character prefix checked just before; the rest
                // splits on '|' into paths joined by '&'.
                Assert.Equal(first, lines[0].Substring(4).Split('|').OrderBy(p => p));
                Assert.StartsWith("0|6,", lines[1]);
                Assert.Equal(second, lines[1].Substring(4).Split('|').OrderBy(p => p));
            }
        }

        [Fact]
        public void EnterModePlacesPairsByTapsAndEditModeMovesAnEndWhereTheBoardStillSolves()
        {
            using (var run = new HostRun("flow"))
            {
                // Enter mode on a 4 by 4 board with 2 pairs; while it is on, the button shows the
                // other label.
                run.Do("tap Canvas/write");
                run.Do("type Canvas/writePanel/columCount 4");
                run.Do("type Canvas/writePanel/pairCount 2");
                run.Do("tap Canvas/writePanel/ok");
                Assert.Equal("完成", Label("write"));
                // Taps place the ends in pairs: 0 and 3, then 4 and 15; the first path is the top
                // row 0-1-2-3.
                Tap(run, 0, 3, 4, 15);
                string[] entered = Finish(run, "write", "录入");
                Assert.Equal("0&1&2&3", entered[0]);
                Assert.Matches("^4&.*&15$", entered[1]);

                // an end moved to 14 leaves no solution: the edit goes on; moved on to 13 it solves
                run.Do("tap Canvas/edit");
                // Tapping 15 then 14 moves that end; with no solution, tapping edit leaves the
                // mode on.
                Tap(run, 15, 14);
                run.Do("tap Canvas/edit");
                Assert.Equal("完成", Label("edit"));
                // The same end moves on from 14 to 13, where the board solves.
                Tap(run, 14, 13);
                string[] edited = Finish(run, "edit", "编辑");
                Assert.Equal("0&1&2&3", edited[0]);
                Assert.Matches("^4&.*&13$", edited[1]);

                run.Do("tap Canvas/save");
                string saved = File.ReadAllText(Path.Combine(run.Folder, "data.txt"));
                Assert.StartsWith("0|4,", saved);
                // Trim drops the trailing line break before the prefix is cut off.
                Assert.Equal(edited, saved.Trim().Substring(4).Split('|').OrderBy(p => p));
            }
        }

        [Fact]
        public void GeneratedPairsCanEndInTheLastCell()
        {
            using (var run = new HostRun("flow"))
            {
                bool lastCellEnds = false;
                // Up to 40 boards of 3 by 3 with 2 pairs are generated, stopping as soon as cell 8
                // is a pair end.
                for (int i = 0; i < 40 && !lastCellEnds; i++)
                {
                    Generate(run, 3, 2);
                    lastCellEnds = BoardCells(run)[8].vertex.target != null;
                }
                Assert.True(lastCellEnds);
            }
        }
    }
}
