/*
 * Plays UnrollBall end to end through the host's screen text and simulated pointer, and also
 * drives its game component directly. Each fact starts a `HostSession` or `HostRun`, sends it
 * commands such as `tap`, `drag`, `wait` and `screen`, and asserts on the text the screen command
 * returns. The cell helpers turn board coordinates into pixel points and into the `x,y` text the
 * screen prints after `@`. The regex helpers then pick single blocks or hint marks out of that
 * text. The generator and preview facts also read and write the level file in the session folder,
 * so the game's saved JSON is checked directly.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnrollBall;
using Xunit;

namespace Game.Tests
{
    /// <summary>UnrollBall from Home (the guide, hint, reset, settlement), its level generator and preview, played through
    /// the program's screen and pointer; the slide and path rules and the generator's locks.</summary>
    public class UnrollBallTests
    {
        const string Home = "HawkMain/CanvasRoot/HomeView/";
        const string Game = "HawkMain/CanvasRoot/GameView/";
        const string Next = "tap HawkMain/CanvasRoot/LevelSettleMentView/btnNext";
        const string LevelFile = "UnrollBall_levels/UnrollBall_section_.json";

        // the moves (from cell, to cell) that join the pieces of section 1's second level
        static readonly int[][] Solution = { new[] { 2, 1, 3, 1 }, new[] { 2, 2, 2, 1 }, new[] { 1, 2, 2, 2 }, new[] { 0, 2, 1, 2 }, new[] { 0, 1, 0, 2 }, new[] { 1, 1, 0, 1 } };

        /// <summary>The screen point of the cell (x from the left, y from the top) of an n x n board: a square of 972 px
        /// centred on the screen, 10 px of padding, 5 px between the cells.</summary>
        static Vector2 At(int x, int y, int n = 4)
        {
            // Cell width w is the 952 px inner square (972 minus 10 px of padding on each side)
            // less the 5 px gaps, divided by n. For n = 4, w = (952 - 15) / 4 = 234.25, so the
            // centre of cell (0,0) is (64 + 117.125, 1436 - 117.125) = (181.125, 1318.875). Each
            // step along x or y moves the point by w + 5 = 239.25.
            float w = (952f - 5 * (n - 1)) / n;
            return new Vector2(64 + w / 2 + x * (w + 5), 1436 - w / 2 - y * (w + 5));
        }

        static string Cell(int x, int y, int n = 4)
        {
            // Rounds to whole pixels with the invariant culture, so the text matches the screen's
            // `@x,y` form on any locale. Cell(2,2) gives "660,840" (659.625 and 840.375 rounded).
            return string.Format(CultureInfo.InvariantCulture, "{0:0},{1:0}", At(x, y, n).x, At(x, y, n).y);
        }

        /// <summary>
        /// The drag starts at the centre of the moving block and ends at the centre of the cell it
        /// should move into.
        /// </summary>
        static string Slide(int x, int y, int toX, int toY) { return "drag " + Cell(x, y) + " " + Cell(toX, toY); }

        /// <summary>
        /// Turns each row of Solution into a drag, in order. The moves only join the pieces when
        /// they start from the level's initial layout.
        /// </summary>
        static string[] Solve() { return Solution.Select(m => Slide(m[0], m[1], m[2], m[3])).ToArray(); }

        /// <summary>The block on a cell, with its images ("line [sprite unrollball-LineVertical]"...), or null.</summary>
        static string Block(string screen, int x, int y, int n = 4)
        {
            // Matches a clone whose sprite is a block and whose position is this cell exactly. It
            // then captures every following line indented by four spaces, which are the block's
            // child images. Group 1 only absorbs an optional clone index. Because of the trailing
            // `\n`, a block printed as the screen's last line with no newline would not match.
            Match m = Regex.Match(screen, @"UnrollBallItem\(Clone\)(\[\d+\])? \[sprite unrollball-block[^\n]*@" + Cell(x, y, n) + @"\n((    [^\n]*\n)*)");
            return m.Success ? m.Groups[2].Value : null;
        }

        /// <summary>
        /// Counts child lines named `hint` with a sprite. Zero means the hint overlay is gone.
        /// </summary>
        static int Hints(string screen) { return Regex.Matches(screen, @"\n    hint \[sprite").Count; }

        /// <summary>A player at level 4, for whom UNROLLBALL is unlocked: the player's level set in the saved game data
        /// between two runs.</summary>
        static string PlayerAtLevel4()
        {
            // The level is written into the stored data of a fresh player folder before any
            // session opens it. That is why the first session already starts at level 4.
            string folder = HostProcess.NewPlayer();
            HostProcess.EditGameData(folder, data => data["player"]["level"] = 4);
            return folder;
        }

        [Fact]
        public void ANewPlayerIsGuidedThroughTheFirstLevelToSettlement()
        {
            using (var s = new HostSession(PlayerAtLevel4()))
            {
                // The first wait lets Home load before the tap. The screen is read after the game
                // view has opened.
                string screen = s.Do("wait 6", "tap " + Home + "group/UNROLLBALL", "wait 1.25", "screen");
                Assert.Contains("txtLevel \"Novice 1 - 1\"", screen);
                Assert.Contains("btnSkip [button]", screen);
                // Cell (0,0) carries the start's right-pointing ray and its start lock. The hole
                // sits at the far corner, (3,3).
                Assert.Contains("line [sprite unrollball-RayRight]\n    lock [sprite unrollball-lock-start]", Block(screen, 0, 0));
                Assert.Contains("hole [sprite unrollball-hole]", Block(screen, 3, 3));
                // the hand presses the block at (2,1) and moves it up
                Assert.Contains("GuideHand(Clone) [sprite finger-click] <GuideHand> @" + Cell(2, 1), screen);
                // One second later the hand has moved from the block at (2,1) to the empty cell at
                // (2,0), showing the slide it expects.
                Assert.Contains("GuideHand(Clone) [sprite finger-click] <GuideHand> @" + Cell(2, 0), s.Do("wait 1", "screen"));

                // only the guided cells are free: another block beside the empty cell stays
                screen = s.Do(Slide(1, 0, 2, 0), "screen");
                // The block at (1,0) is beside the empty cell (2,0) but is not the guided one, so
                // (2,0) stays empty.
                Assert.Null(Block(screen, 2, 0));
                // The guided slide. After 1.5 s the block's line sits in (2,0), (2,1) is empty,
                // and the hand has moved on to the next guided cell.
                screen = s.Do(Slide(2, 1, 2, 0), "wait 1.5", "screen");
                Assert.Contains("line [sprite unrollball-LineHorizontal]", Block(screen, 2, 0));
                Assert.Null(Block(screen, 2, 1));
                Assert.Contains("GuideHand(Clone) [sprite finger-normal] <GuideHand> @" + Cell(2, 2), screen);
                Assert.DoesNotContain("LevelSettleMentView", screen);

                // The second guided move joins the path. Settlement does not show after 1 s, only
                // after a further 3 s; the ball presumably rolls in between, and the fourth fact
                // asserts this rolling directly.
                screen = s.Do(Slide(2, 2, 3, 2), "wait 1", "screen");
                Assert.DoesNotContain("LevelSettleMentView", screen);
                screen = s.Do("wait 3", "screen");
                Assert.Contains("LevelSettleMentView <LevelSettlementView>", screen);
                Assert.Contains("txtExp \"+10 xp\"", screen);
                // Next from the settlement view opens section 1's second level.
                Assert.Contains("txtLevel \"Novice 1 - 2\"", s.Do(Next, "wait 2", "screen"));
            }
        }

        [Fact]
        public void HintShowsTheSolutionUntilTheNextMoveResetRestoresAndALockedBlockStays()
        {
            using (var s = new HostSession(PlayerAtLevel4()))
            {
                s.Do("wait 6", "tap " + Home + "group/UNROLLBALL", "wait 2");
                // Replays the two guided moves of the first fact to finish level 1 before going
                // back to Home.
                s.Do(Slide(2, 1, 2, 0), "wait 1", Slide(2, 2, 3, 2), "wait 4");
                // back Home, the game leads to its sections, then to a section's levels
                s.Do("tap HawkMain/CanvasRoot/LevelSettleMentView/btnHome", "wait 2", "tap " + Home + "group/UNROLLBALL", "wait 1");
                s.Do("tap HawkMain/CanvasRoot/SectionSelectView/group/1", "wait 1");
                string start = s.Do("tap HawkMain/CanvasRoot/LevelSelectView/group/2", "wait 2", "screen");
                Assert.Contains("txtLevel \"Novice 1 - 2\"", start);
                Assert.DoesNotContain("btnSkip", start);

                // the end block is locked: it stays beside the empty cell
                Assert.Equal(Block(start, 3, 2), Block(s.Do(Slide(3, 2, 3, 1), "screen"), 3, 2));
                Assert.Null(Block(s.Do("screen"), 3, 1));

                string screen = s.Do("tap " + Game + "buttons/btnHint", "wait 1", "screen");
                Assert.Contains("txtGold \"220\"", screen);
                Assert.Contains("btnHint [button, disabled]", screen);
                // Eight hint marks show, one per cell of the solution path. The hint button stays
                // disabled while they are shown.
                Assert.Equal(8, Hints(screen));
                Assert.Contains("hint [sprite unrollball-RayLeft #FFD933]", screen);
                // Any real move clears the hint: the block at (2,1) moves into (3,1), the marks
                // go, and the button is enabled again.
                screen = s.Do(Slide(2, 1, 3, 1), "wait 0.5", "screen");
                Assert.Equal(0, Hints(screen));
                Assert.Contains("btnHint [button]", screen);
                Assert.NotNull(Block(screen, 3, 1));
                Assert.Null(Block(screen, 2, 1));

                // Reset puts back the start layout: (3,1) is empty again and (2,1) holds its
                // starting block. This is also the precondition for Solve.
                screen = s.Do("tap " + Game + "buttons/btnReset", "wait 0.5", "screen");
                Assert.Null(Block(screen, 3, 1));
                Assert.Equal(Block(start, 2, 1), Block(screen, 2, 1));

                s.Do(Solve());
                Assert.DoesNotContain("LevelSettleMentView", s.Do("wait 1", "screen"));
                Assert.Contains("LevelSettleMentView <LevelSettlementView>", s.Do("wait 3", "screen"));
            }
        }

        [Fact]
        public void TheGeneratorMakesALevelOfTheChosenSizeAndRefusesTheSameLevelTwice()
        {
            const string Top = "Canvas/top/";
            string folder = HostProcess.NewFolder();
            using (var s = new HostSession(folder, "UnrollBallLevelGenerator"))
            {
                // Saving before anything is generated, and filling before points exist, each give
                // a toast instead of acting. The toast texts are compared exactly.
                Assert.Contains("toast \"无效关卡数据\"", s.Do("wait 0.5", "tap Canvas/bottom/save", "screen"));
                Assert.Contains("toast \"请先生成点\"", s.Do("wait 1", "tap Canvas/bottom/fill", "screen"));
                // Unity names dropdown items `Item <index>: <label>`, so each pair of taps opens a
                // list and picks the labelled entry.
                s.Do("tap " + Top + "cellDropdown", "tap " + Top + "cellDropdown/Dropdown List/Item 1: 5x5");
                s.Do("tap " + Top + "blankDropdown", "tap " + Top + "blankDropdown/Dropdown List/Item 1: 3");
                s.Do("tap " + Top + "pathPointDropdown", "tap " + Top + "pathPointDropdown/Dropdown List/Item 4: 8");
                s.Do("tap " + Top + "distractionDropdown", "tap " + Top + "distractionDropdown/Dropdown List/Item 2: 2");
                string screen = s.Do("tap Canvas/bottom/generate", "wait 0.2", "tap Canvas/bottom/findPath", "wait 2", "screen");
                // After generating points and finding a path, there is one block per path point:
                // eight.
                Assert.Equal(8, Regex.Matches(screen, @"UnrollBallItem\(Clone\)").Count);
                screen = s.Do("tap Canvas/bottom/fill", "wait 0.2", "tap Canvas/bottom/shuffle", "wait 10", "screen");
                // Fill and shuffle cover the rest of the 5x5 board, except the three blanks: 25 -
                // 3 = 22 blocks.
                Assert.Equal(22, Regex.Matches(screen, @"UnrollBallItem\(Clone\)").Count);

                Assert.Contains("toast \"保存成功\"", s.Do("tap Canvas/bottom/save", "screen"));
                // A second save of the same level gives a duplicate toast and does not add a
                // level. So the file then holds exactly one level, which `Single` checks.
                Assert.Contains("toast \"关卡数据重复\"", s.Do("wait 1", "tap Canvas/bottom/save", "screen"));
                UnrollBallLevel level = JsonUtility.FromJson<UnrollBallLevelList>(File.ReadAllText(Path.Combine(folder, LevelFile))).list.Single();
                Assert.Equal(25, level.items.Length);
                Assert.Equal(3, level.items.Count(v => v == 0));
                Assert.Equal(8, level.hints.Count(v => v > 0));
                Assert.Equal(10, level.items.Count(v => v > 1));
                // The generator locks only the start and the end, in that order.
                Assert.Equal(new[] { level.start, level.end }, level.locked);

                Assert.Contains("textLevel \"Level:1/1\"", s.Do("tap Canvas/bottom/preview", "wait 0.5", "screen"));
            }
        }

        [Fact]
        public void ThePreviewPlaysReordersAndDeletesTheSavedLevels()
        {
            string json = BlocksTests.SectionText("unrollball_1.txt");
            // Joins each level's item values into one string, with commas between levels. The
            // later split and compare rely on the item strings holding no commas.
            Func<string, string> Levels = text => string.Join(",", JsonUtility.FromJson<UnrollBallLevelList>(text).list.Select(l => string.Concat(l.items)));
            string[] levels = Levels(json).Split(',');
            string folder = HostProcess.NewFolder();
            Directory.CreateDirectory(Path.Combine(folder, "UnrollBall_levels"));
            File.WriteAllText(Path.Combine(folder, LevelFile), json);
            Func<string> Saved = () => Levels(File.ReadAllText(Path.Combine(folder, LevelFile)));
            using (var s = new HostSession(folder, "UnrollBallLevelPreview"))
            {
                // The preview opens on the last of the five stored levels.
                Assert.Contains("textLevel \"Level:5/5\"", s.Do("wait 0.5", "screen"));
                string screen = s.Do("tap Canvas/top/levelDropdown", "tap Canvas/top/levelDropdown/Dropdown List/Item 1: 2", "screen");
                Assert.Contains("textLevel \"Level:2/5\"", screen);
                // Level 2 is the same layout as section 1's second level in the first facts, so it
                // shows the same eight hint marks, and Solve applies.
                Assert.Equal(8, Hints(s.Do("tap Canvas/bottom/hint", "screen")));
                s.Do(Solve());
                // the ball rolls: the board takes no more moves
                screen = s.Do("wait 3", "screen");
                Assert.Equal(0, Hints(screen));
                // A drag after the win leaves the screen text identical, so the board ignores
                // input once the ball has rolled.
                Assert.Equal(screen, s.Do(Slide(2, 3, 3, 3), "screen"));

                // the second level takes the fifth's place and the fifth the second's
                s.Do("tap Canvas/bottom/order", "tap Canvas/levelPanel/levelOrderDropdown", "tap Canvas/levelPanel/levelOrderDropdown/Dropdown List/Item 4: 5");
                screen = s.Do("tap Canvas/levelPanel/ok", "screen");
                Assert.Contains("textLevel \"Level:5/5\"", screen);
                Assert.DoesNotContain("levelPanel", screen);
                Assert.Equal(string.Join(",", levels[0], levels[4], levels[2], levels[3], levels[1]), Saved());

                // Delete removes the level being shown, which is the old level 2 now at the end.
                // Four levels remain, in the reordered order.
                Assert.Contains("textLevel \"Level:4/4\"", s.Do("tap Canvas/bottom/delete", "screen"));
                Assert.Equal(string.Join(",", levels[0], levels[4], levels[2], levels[3]), Saved());
            }
        }

        /// <summary>A 4x4 level of the given cells (columns from the left, each from the top), the start and end locked.</summary>
        static UnrollBallLevel Level(int start, int end, params int[] items)
        {
            // The index of cell (x,y) is x * 4 + y, because items run down each column in turn.
            // Hints are left all zero.
            return new UnrollBallLevel { items = items, hints = new int[16], start = start, end = end, locked = new[] { start, end } };
        }

        [Fact]
        public void ABlockSlidesOnlyIntoTheEmptyCellBesideItAndNotWhenLocked()
        {
            using (var run = new HostRun("UnrollBallLevelPreview"))
            {
                run.Do("wait 0.5");
                var game = run.Find("UnrollBallGame").GetComponent<UnrollBallGame>();
                // two empty cells, (2,0) and (2,2); the block at (1,2) locked
                UnrollBallLevel level = Level(0, 15, 9, 1, 1, 1, 7, 1, 1, 1, 0, 1, 0, 1, 1, 1, 1, 11);
                level.locked = new[] { 0, 15, 6 };
                game.SetLevelData(level);
                // Checks the game's own board model rather than the screen text. This gives the
                // result of each drag independent of the rendering.
                Func<int, int, bool> Has = (x, y) => game.HasValue(new UnrollBall.Point(x, y));

                // The block at (1,0) moves right into the empty (2,0), which leaves (1,0) empty.
                run.Do(Slide(1, 0, 2, 0));
                run.Do("wait 0.5");
                Assert.True(Has(2, 0));
                Assert.False(Has(1, 0));
                // into a cell that holds a block: nothing moves
                run.Do(Slide(2, 1, 2, 0));
                run.Do("wait 0.5");
                Assert.True(Has(2, 1));
                Assert.False(Has(1, 0));
                // the locked block beside the empty cell stays
                run.Do(Slide(1, 2, 2, 2));
                run.Do("wait 0.5");
                Assert.True(Has(1, 2));
                Assert.False(Has(2, 2));
                // a press near the edge of an empty cell takes the block beside it
                run.Do("drag 760,840 660,840");
                run.Do("wait 0.5");
                Assert.True(Has(2, 2));
                Assert.False(Has(3, 2));
            }
        }

        [Fact]
        public void TheBallRollsOnlyWhenThePiecesJoinStartToEndWithTheEndFacingThePath()
        {
            using (var run = new HostRun("UnrollBallLevelPreview"))
            {
                run.Do("wait 0.5");
                var game = run.Find("UnrollBallGame").GetComponent<UnrollBallGame>();
                // The two flags record the two events: won when the connection check succeeds,
                // rolled when the ball's animation ends.
                bool won = false, rolled = false;
                game.successAction += () => won = true;
                game.successAnimEndAction += () => rolled = true;
                // start (0,0) to the right, a turn down at (2,0), the end at (2,2) facing up
                Func<int, int, int, bool> Joins = (turn, middle, end) =>
                {
                    // Only column 2 varies. (2,0) is the turn, (2,1) the middle and (2,2), at
                    // index 10, the end. The start at (0,0) rays right through the horizontal line
                    // at (1,0).
                    game.SetLevelData(Level(0, 10, 9, 1, 1, 1, 7, 1, 1, 1, turn, middle, end, 1, 1, 1, 1, 1));
                    game.CheckLevelConnection();
                    // Won is never reset between calls, so once a check sets it, every later call
                    // returns true. The only passing case must therefore come last.
                    return won;
                };
                Assert.False(Joins(5, 6, 10)); // the turn goes right, not left and down
                Assert.False(Joins(3, 7, 10)); // a horizontal line under the turn
                Assert.False(Joins(3, 1, 10)); // a block with no line
                Assert.False(Joins(3, 6, 11)); // the end faces away
                Assert.True(Joins(3, 6, 10));

                Transform ball = run.Find("UnrollBallGame/UnrollBallBall(Clone)").transform;
                // Right after the successful check the ball is not yet at the end cell. Two
                // seconds later it is within 0.01 units and the animation-end event has fired.
                Vector3 end = game.PointPosition(2, 2);
                Assert.NotEqual(end, ball.position);
                run.Do("wait 2");
                Assert.True(rolled);
                Assert.True(Vector3.Distance(end, ball.position) < 0.01f);
            }
        }

        [Fact]
        public void TheGeneratorsRightClickLocksAndUnlocksABlockButNotAnEmptyCell()
        {
            using (var run = new HostRun("UnrollBallLevelGenerator"))
            {
                run.Do("wait 0.5");
                // Runs the generator's steps in the order generate, find path, then fill, with a
                // wait after each. Without this, GenerateLevelData has no complete level to
                // return.
                foreach (string step in new[] { "generate", "findPath", "fill" })
                {
                    run.Do("tap Canvas/bottom/" + step);
                    run.Do("wait 1");
                }
                var generator = run.Find("LevelGenerator").GetComponent<LevelGenerator>();
                UnrollBallLevel level;
                Assert.True(generator.GenerateLevelData(out level));
                // Array.IndexOf returns the first plain block (value 1) and the first empty cell
                // (value 0).
                int block = Array.IndexOf(level.items, 1), empty = Array.IndexOf(level.items, 0);
                Action<int> RightClick = index =>
                {
                    // Index / 4 is the column and index % 4 the row, matching the item layout.
                    // Pointer button 1 is the right button here, pressed and released with short
                    // waits between.
                    Pointer.Press(At(index / 4, index % 4), null, 1);
                    run.Do("wait 0.1");
                    Pointer.Release(null, 1);
                    run.Do("wait 0.1");
                };

                RightClick(block);
                // Right-clicking the empty cell must change nothing. The lock list after the two
                // clicks therefore holds only the block.
                RightClick(empty);
                Assert.Contains("lock [sprite unrollball-lock]", Block(Shell.Screen(), block / 4, block % 4));
                generator.GenerateLevelData(out level);
                // A new lock is appended after the start and the end.
                Assert.Equal(new[] { level.start, level.end, block }, level.locked);
                RightClick(block);
                // A second right-click on the same block removes its lock image and its entry,
                // leaving only the start and the end.
                Assert.DoesNotContain("lock", Block(Shell.Screen(), block / 4, block % 4));
                generator.GenerateLevelData(out level);
                Assert.Equal(new[] { level.start, level.end }, level.locked);
            }
        }
    }
}
