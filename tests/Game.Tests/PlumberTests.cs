using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plumber;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Plumber from Home (the guide, taps, water, settlement) and its level editor, through the program's screen
    /// and pointer; the rules of turning, water colours, the check, hint and reset.</summary>
    public class PlumberTests
    {
        const string Home = "HawkMain/CanvasRoot/HomeView/group/";
        const string Game = "HawkMain/CanvasRoot/GameView/buttons/";
        const string Next = "tap HawkMain/CanvasRoot/LevelSettleMentView/btnNext";
        const string Board = "Canvas/LevelGenerator/";
        const string Editor = "Canvas/LevelEditor/";
        const string Red = "F0544F";

        static Section Section(int section)
        {
            return JsonHelper.DeserializeObject<Section>(BlocksTests.SectionText("plumber_" + section + ".txt"));
        }

        static string Cell(Ls_Pipe level, int v)
        {
            // The name is row x column x cell. With MaxCell 6, cell 15 gives "2x3x15".
            return string.Format("{0}x{1}x{2}", v / level.MaxCell, v % level.MaxCell, v);
        }

        /// <summary>The taps that turn each cell's pipes from their start to their place.</summary>
        static string[] Solve(Ls_Pipe level)
        {
            var taps = new List<string>();
            // Sources and destinations are left out. One pipe stands for its cell, because a tap
            // turns every pipe in that cell.
            foreach (Ls_Point p in level.Pipes.Where(p => !level.IsSourceOrDestination(p.Value)).GroupBy(p => p.Value).Select(c => c.First()))
            {
                int fronts = new BasePipe(p.PipeNumber).FrontCount;
                // Turns run forward only, so a negative difference is wrapped. With 4 fronts,
                // current 3 and target 1: (1 - 3) % 4 = -2, +4 gives 2 taps.
                taps.AddRange(Enumerable.Repeat("tap " + Board + Cell(level, p.Value), ((p.TargetFront - p.CurrentFront) % fronts + fronts) % fronts));
            }
            return taps.ToArray();
        }

        /// <summary>A new player's data folder with Plumber unlocked, as reaching player level 5 unlocks it: the saved
        /// game data's unlock list gets the game between two runs.</summary>
        static string UnlockedFolder()
        {
            string folder = HostProcess.NewPlayer();
            HostProcess.EditGameData(folder, data => ((JArray)data["unlocks"]["games"]).Add("PLUMBER"));
            return folder;
        }

        /// <summary>The colour of the water in each pipe on the screen, by its cell ("" for none).</summary>
        static Dictionary<int, string> Water(string screen)
        {
            // A pipe with no colour in brackets has dry water and maps to "". ToDictionary throws
            // if two matched pipes share a cell. The asserts compare Values in screen order.
            return Regex.Matches(screen, @"Pipe\d_(\d+)_\w+ <[^\n]*\n *pipe(?: \[#(\w+)\])?\n").Cast<Match>()
                .ToDictionary(m => int.Parse(m.Groups[1].Value), m => m.Groups[2].Value);
        }

        static string At(string screen, string name)
        {
            // The name must begin its own line, so "2x1x11" does not match a longer name that ends
            // with it.
            Match m = Regex.Match(screen, "\n *" + Regex.Escape(name) + @" [^\n]*@(\d+,\d+)");
            Assert.True(m.Success, "no " + name + " on the screen");
            return m.Groups[1].Value;
        }

        [Fact]
        public void ANewPlayerIsLedPipeByPipeThroughTheGuideThenPlaysALevelToSettlement()
        {
            using (var s = new HostSession(UnlockedFolder()))
            {
                // the guide level: a red source at cell 10, straight pipes at 11, 12 and 13, the destination at 14
                string screen = s.Do("wait 6", "tap " + Home + "PLUMBER", "wait 2", "screen");
                Assert.Contains("txtLevel \"Novice 1 - 1\"", screen);
                Assert.Contains("btnSkip [button]", screen);
                Assert.Contains("txtTip \"还有1个终点没有接通\"", screen);
                // Cells 10 to 14: only the source and the destination hold red.
                Assert.Equal(new[] { Red, "", "", "", Red }, Water(screen).Values);
                Assert.Equal(At(screen, "2x1x11"), At(screen, "GuideHand(Clone)"));

                // a pipe turns only when the hand is on it; the water runs on
                s.Do("tap " + Board + "2x3x13");
                screen = s.Do("tap " + Board + "2x1x11", "wait 1", "screen");
                Assert.Equal(new[] { Red, Red, "", "", Red }, Water(screen).Values);
                Assert.Equal(At(screen, "2x2x12"), At(screen, "GuideHand(Clone)"));
                // 13 still needs its own tap, since the earlier one was ignored.
                screen = s.Do("tap " + Board + "2x2x12", "tap " + Board + "2x3x13", "wait 2", "screen");
                Assert.Contains("LevelSettleMentView <LevelSettlementView>", screen);

                screen = s.Do(Next, "wait 2", "screen");
                Assert.Contains("txtLevel \"Novice 1 - 2\"", screen);
                Assert.DoesNotContain("btnSkip", screen);
                Assert.DoesNotContain("GuideHand", screen);

                // reset turns the pipes back to where they started: the whole solution from the start again
                string[] taps = Solve(Section(1).Levels[1]);
                // Half the solution is applied and then reset.
                s.Do(taps.Take(taps.Length / 2).Concat(new[] { "tap " + Game + "btnReset", "wait 1" }).ToArray());
                // After a reset the full solution applies again. Every tap but the last leaves the
                // level open, which would not hold had the earlier taps stayed.
                screen = s.Do(taps.Take(taps.Length - 1).Concat(new[] { "wait 1", "screen" }).ToArray());
                Assert.DoesNotContain("LevelSettleMentView", screen);
                Assert.Contains("txtTip \"还有1个终点没有接通\"", screen);
                screen = s.Do(taps.Last(), "wait 2", "screen");
                Assert.Contains("LevelSettleMentView <LevelSettlementView>", screen);
                Assert.All(Water(screen).Values, w => Assert.Equal(Red, w));

                // a hint puts five pipes in place and locks them: the taps that would have turned them do nothing
                screen = s.Do(Next, "wait 2", "tap " + Game + "btnHint", "wait 1", "screen");
                Assert.Contains("txtLevel \"Novice 1 - 3\"", screen);
                Assert.Contains("txtGold \"220\"", screen);
                // The full solution still finishes the level. Taps on the five hinted pipes would
                // turn them out of place if those pipes were not locked.
                Assert.Contains("LevelSettleMentView", s.Do(Solve(Section(1).Levels[2]).Concat(new[] { "wait 2", "screen" }).ToArray()));
            }
        }

        [Fact]
        public void TheEditorChecksADrawnLevelShufflesItSavesItAndLoadsItFromTheList()
        {
            string folder = HostProcess.NewFolder();
            using (var s = new HostSession(folder, "LevelEditor"))
            {
                string screen = s.Do("wait 1", "screen");
                // A new folder has no cached level to load.
                Assert.Contains("textError \"加载缓存关卡数据失败:", screen);
                Assert.Contains("Text \"检查\"", screen);

                // 6x6; a path from cell 6 along and down to 15: pipes where it passes, signs at its ends
                s.Do("tap Canvas/top/matrix", "tap Canvas/top/matrix/Dropdown List/Item 1: 6x6");
                // Five cells: the two ends get signs, and the three between get pipes. Four line
                // segments join five cells.
                screen = s.Do("drag " + string.Join(" ", new[] { "1x0x6", "1x1x7", "1x2x8", "2x2x14", "2x3x15" }.Select(c => Editor + c)), "screen");
                // The last cell of the 6x6 grid, 35, is there.
                Assert.Contains("5x5x35", screen);
                Assert.Equal(2, Regex.Matches(screen, "PipeSign\\(Clone\\)").Count);
                Assert.Equal(3, Regex.Matches(screen, "Pipe\\d\\(Clone\\)").Count);
                Assert.Equal(4, Regex.Matches(screen, "UILineRender\\(Clone\\)").Count);
                // The check fails while the level has no source and no destination.
                Assert.Contains("textError \"关卡数据基本校验失败！", s.Do("tap Canvas/bottom/mix", "screen"));

                screen = s.Do("drag Canvas/options/source " + Editor + "1x0x6", "drag Canvas/options/destination " + Editor + "2x3x15", "tap Canvas/bottom/mix", "screen");
                Assert.Contains("textError \"\"", screen);
                // After a passing check the button becomes the shuffle button.
                Assert.Contains("Text \"打乱\"", screen);
                // The level is shuffled before it is saved, and saved as entry 0.
                Assert.Contains("textError \"保存成功：0\"", s.Do("tap Canvas/bottom/mix", "tap Canvas/bottom/save", "screen"));
            }
            Section saved = JsonHelper.DeserializeObject<Section>(File.ReadAllText(Path.Combine(folder, "LevelData", "_PLUMBER_TEMP.txt")));
            Ls_Pipe level = Assert.Single(saved.Levels);
            // Rows, columns, the one source and the one destination.
            Assert.Equal(new[] { 6, 6, 6, 15 }, new[] { level.MaxRow, level.MaxCell }.Concat(level.Sources).Concat(level.Destinations));
            // the source opens east, the destination west; the straight pipe and the two bends lie along the path
            Assert.Equal(new[] { "0 1 6", "1 1 7", "2 2 8", "2 0 14", "0 3 15" }, level.Pipes.Select(p => p.PipeNumber + " " + p.TargetFront + " " + p.Value));
            // Shuffling leaves the source and destination pipes in their places.
            Assert.All(level.Pipes.Where(p => level.IsSourceOrDestination(p.Value)), p => Assert.Equal(p.TargetFront, p.CurrentFront));

            using (var s = new HostSession(folder, "LevelEditor"))
            {
                // Only entry 0 was saved, so entry 1 fails to load and leaves the board empty.
                string screen = s.Do("wait 1", "tap Canvas/top/levels", "tap Canvas/top/levels/Dropdown List/Item 1: 1", "screen");
                Assert.Contains("textError \"加载缓存关卡数据失败:", screen);
                Assert.DoesNotContain("<PipeComponent>", screen);
                screen = s.Do("tap Canvas/top/levels", "tap Canvas/top/levels/Dropdown List/Item 0: 0", "screen");
                Assert.Contains("textError \"加载缓存关卡数据成功！0\"", screen);
                Assert.Contains("Label \"6x6\"", screen);
                Assert.Contains("Pipe0_6_First_Red", screen);
                Assert.Contains("Pipe0_15_Last_Red", screen);
                Assert.Equal(5, Regex.Matches(screen, "<PipeComponent>").Count);

                // another size empties the level being edited, not the one kept in the list
                s.Do("tap Canvas/top/matrix", "tap Canvas/top/matrix/Dropdown List/Item 2: 7x7", "tap Canvas/top/levels", "tap Canvas/top/levels/Dropdown List/Item 1: 1");
                screen = s.Do("tap Canvas/top/levels", "tap Canvas/top/levels/Dropdown List/Item 0: 0", "screen");
                Assert.Contains("textError \"加载缓存关卡数据成功！0\"", screen);
                Assert.Equal(5, Regex.Matches(screen, "<PipeComponent>").Count);
            }
        }

        /// <summary>The game scene in this process at a built-in level; its pipes by cell.</summary>
        static Shell Play(int section, int level, out Dictionary<int, List<PipeComponent>> pipes)
        {
            LevelRuleTests.NewPlayer();
            LevelManager.gameType = GameType.PLUMBER;
            LevelManager.currentSection = section;
            LevelManager.currentLevel = level;
            Shell shell = Shell.Start("PlumberGame");
            shell.Execute("wait 0.5");
            // A cell may hold several pipes, so they are grouped by vertex.
            pipes = MonoSingleton<LevelGenerator>.Instance.mCachesPipe.GroupBy(p => p.Vertex).ToDictionary(g => g.Key, g => g.ToList());
            return shell;
        }

        static Color WaterOf(PipeComponent pipe)
        {
            // The water colour is on the first child's Image.
            return pipe.transform.GetChild(0).GetComponent<Image>().color;
        }

        static ECheckResult Check()
        {
            ECheckResult result = ECheckResult.DataError;
            // Only a result reported during the call is read, since result is returned right after
            // it. Without one, DataError is returned.
            MonoSingleton<LevelGenerator>.Instance.LLevelChecker.CheckLevelCompleted((e, msg, pipes) => result = e);
            return result;
        }

        [Fact]
        public void ATapTurnsACellsPipesAQuarterAndJoinedPipesTakeTheMixOfTheirSourcesColours()
        {
            using (new HostRun(null))
            {
                // Novice 1 - 5: red from cell 6 and blue from 11 meet in the T at 8 and run down to the purple destination at 22
                Ls_Pipe data = Section(1).Levels[4];
                Dictionary<int, List<PipeComponent>> pipes;
                Shell shell = Play(1, 4, out pipes);
                // Cell 7 holds a straight pipe, 8 the T, and 6 the source.
                PipeComponent straight = pipes[7][0], tee = pipes[8][0], source = pipes[6][0];
                int straightFront = straight.BasePipe.CurrentFront, teeFront = tee.BasePipe.CurrentFront;
                foreach (int v in new[] { 7, 8, 6 }) shell.Execute("tap " + Board + Cell(data, v));
                // The straight pipe has two fronts, so a tap flips it between 0 and 1. The T goes
                // a quarter on of four. The source does not turn and stays at its target.
                Assert.Equal(new[] { 1 - straightFront, (teeFront + 1) % 4, source.BasePipe.TargetFront },
                    new[] { straight.BasePipe.CurrentFront, tee.BasePipe.CurrentFront, source.BasePipe.CurrentFront });
                // A second tap brings the straight pipe back to its start.
                shell.Execute("tap " + Board + Cell(data, 7));
                Assert.Equal(straightFront, straight.BasePipe.CurrentFront);
                Assert.Equal(ECheckResult.NotConnected, Check());

                // every pipe in its place: the water of both sources mixes to purple down to the destination
                foreach (PipeComponent pipe in pipes.Values.SelectMany(p => p)) pipe.SetFinishFront();
                // The colours are rebuilt here after the pipes are set in code.
                MonoSingleton<LevelGenerator>.Instance.LLevelChecker.RebuildColor();
                Assert.All(pipes.Values.SelectMany(p => p).Where(p => p.BasePipe.IsNormal()), p => Assert.Equal(PipeColor.GetColor(EColor.Purple), WaterOf(p)));
                Assert.Equal(ECheckResult.Success, Check());

                // the blue branch cut off at 9: red alone reaches the purple destination, the cut pipe is dry
                pipes[9][0].DoNextFront(false);
                MonoSingleton<LevelGenerator>.Instance.LLevelChecker.RebuildColor();
                Assert.Equal(PipeColor.GetColor(EColor.Red), WaterOf(pipes[21][0]));
                Assert.Equal(PipeColor.GetColor(EColor.Blue), WaterOf(pipes[10][0]));
                Assert.Equal(PipeColor.COLOR_WHITE, WaterOf(pipes[9][0]));
                Assert.Equal(ECheckResult.ColorError, Check());
            }
        }

        [Fact]
        public void HintPutsFivePipesInPlaceAndLocksThemResetTurnsTheOthersBack()
        {
            using (new HostRun(null))
            {
                Ls_Pipe data = Section(1).Levels[2];
                Dictionary<int, List<PipeComponent>> cells;
                Shell shell = Play(1, 2, out cells);
                List<PipeComponent> pipes = cells.Values.SelectMany(p => p).Where(p => p.BasePipe.IsNormal()).ToList();
                Dictionary<PipeComponent, int> start = pipes.ToDictionary(p => p, p => p.BasePipe.CurrentFront);
                List<PipeComponent> unfinished = pipes.Where(p => !p.BasePipe.IsFinished()).ToList();
                // With five or fewer unfinished pipes, the hint could finish them all and leave
                // nothing to check against.
                Assert.True(unfinished.Count > 5);

                HUIEventManager.Instance.DispatchUIEvent(enUIEventID.UI_Game_Hint);
                List<PipeComponent> hinted = unfinished.Where(p => p.BasePipe.IsFinished()).ToList();
                Assert.Equal(5, hinted.Count);
                Assert.All(hinted, p => Assert.False(p.GetCanClick()));
                Assert.All(pipes.Except(hinted), p => Assert.True(p.GetCanClick()));

                // a pipe in place from the start turns out of it; a hinted one stays
                PipeComponent moved = pipes.Except(unfinished).First();
                foreach (PipeComponent p in new[] { hinted[0], moved }) shell.Execute("tap " + Board + Cell(data, p.Vertex));
                Assert.True(hinted[0].BasePipe.IsFinished());
                Assert.False(moved.BasePipe.IsFinished());

                HUIEventManager.Instance.DispatchUIEvent(enUIEventID.UI_Game_Reset);
                // Reset returns every unlocked pipe to its start, the turned one included.
                Assert.All(pipes.Except(hinted), p => Assert.Equal(start[p], p.BasePipe.CurrentFront));
                Assert.All(hinted, p => Assert.True(p.BasePipe.IsFinished()));
            }
        }
    }
}
