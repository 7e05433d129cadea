/*
 * Plays One Stroke in two ways: a HostSession drives the program with text commands, and HostRun
 * with Shell loads the game scene in process so that OneStrokeLevelLoader's canGoToIndex and
 * gotoNode can be called one node at a time. Level reads the built-in section data. At takes node
 * positions from the printed screen, so drags follow each level's layout. Play turns a level's
 * stored steps into one drag and handles wormhole exits. The designer test saves a chapter through
 * the level generator scene and then reads the file with the same deserializer the game uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>OneStroke from Home (guide level, undo, reset, hint, the guide pages of each kind), its level designer,
    /// and the rules of the lines, one-way lines, wormholes and switches.</summary>
    public class OneStrokeTests
    {
        const string Home = "HawkMain/CanvasRoot/HomeView/";
        const string Buttons = "HawkMain/CanvasRoot/GameView/buttons/";
        /// <summary>
        /// A whole command, used as it is.
        /// </summary>
        const string Next = "tap HawkMain/CanvasRoot/LevelSettleMentView/btnNext";
        const string Guide = "HawkMain/CanvasRoot/OnestrokeUserGuideView/";

        internal static OneStrokeLevelData Level(int section, int level)
        {
            var chapter = JsonHelper.DeserializeObject<OneStrokeChapterData>(BlocksTests.SectionText("onestroke_" + section + ".txt"));
            // Picks the level by its stored index rather than by list position. Single fails if no
            // level or more than one level has that index.
            return chapter.getLevels().Single(l => l.getLevelIndex() == level);
        }

        /// <summary>A data folder whose player has One Stroke unlocked (it opens at player level 3): the first run saves a
        /// new player, whose saved game list then gets ONESTROKE, as a level-up would add it.</summary>
        static string Unlocked()
        {
            string folder = HostProcess.NewPlayer();
            HostProcess.EditGameData(folder, data => ((JArray)data["unlocks"]["games"]).Add("ONESTROKE"));
            return folder;
        }

        /// <summary>Where a node is on the screen ("x,y").</summary>
        static string At(string screen, int node)
        {
            // Matches the node's controller line and reads its "@x,y" suffix. A missing node fails
            // the test with its number.
            Match m = Regex.Match(screen, "node" + node + " <OneStrokeNodeController> [^@\n]*@(\\d+,\\d+)");
            Assert.True(m.Success, "no node " + node + " on the screen");
            return m.Groups[1].Value;
        }

        static string Drag(string screen, params int[] nodes)
        {
            // All positions go into one drag command, so the finger passes through the nodes in
            // order without lifting.
            return "drag " + string.Join(" ", nodes.Select(n => At(screen, n)));
        }

        /// <summary>The stored path drawn with one drag: after a wormhole the path goes on from its partner, so the finger
        /// goes on from the node it entered.</summary>
        internal static string Play(string screen, OneStrokeLevelData level)
        {
            List<int> steps = level.getSteps();
            // Stored steps record a wormhole's exit, so every step after the first that has a
            // partner is replaced by the partner, which is the node the finger must enter. For
            // example, the designer's saved steps 42, 24, 33 become the drag 42, 20, 33.
            return Drag(screen, steps.Select((n, i) => i > 0 && level.getNodes()[n].getWormHoleIndex() != -1 ? level.getNodes()[n].getWormHoleIndex() : n).ToArray());
        }

        /// <summary>A node's line on the screen with its children's.</summary>
        static string Node(string screen, int node)
        {
            // The node's own line plus the lines after it indented by eight spaces, which are its
            // children on the screen.
            return Regex.Match(screen, "node" + node + " <[^\n]*\n(        [^\n]*\n)*").Value;
        }

        static bool Pulses(string screen, int node) { return Node(screen, node).Contains("anim [image onestroke-pulse]"); }

        static bool Start(string screen, int node) { return Node(screen, node).Contains("[image onestroke-start]"); }

        [Fact]
        public void ANewPlayerIsGuidedAlongThePathThenUndoesResetsAndTakesAHint()
        {
            using (var s = new HostSession(Unlocked()))
            {
                string screen = s.Do("wait 6", "tap " + Home + "group/ONESTROKE", "wait 2", "screen");
                Assert.Contains("txtLevel \"Novice 1 - 1\"", screen);
                Assert.Contains("btnSkip [button]", screen);
                Assert.DoesNotContain("btnUndo", screen);
                // The guide hand starts on node 20, the first node of the guide's path.
                Assert.Contains("<GuideHand> @" + At(screen, 20), screen);

                // the guide takes only its path (20 24 60 56 20 60): 56 is refused, the hand moves on to 24
                string after = s.Do(Drag(screen, 20, 56), "screen");
                Assert.True(Start(after, 20));
                Assert.True(Pulses(after, 24));
                Assert.False(Pulses(after, 56));
                // The hand moves over time, so six samples 0.2 apart are taken, and one of them
                // must show it at node 24.
                var hand = Enumerable.Range(0, 6).Select(i => s.Do("wait 0.2", "screen")).ToList();
                Assert.Contains(hand, h => h.Contains("GuideHand [sprite finger-normal] <GuideHand> @" + At(screen, 24)));
                screen = s.Do(Play(screen, Level(1, 0)), "wait 2", "screen");
                Assert.Contains("LevelSettleMentView <LevelSettlementView>", screen);
                Assert.Contains("txtExp \"+10 xp\"", screen);

                // Novice 1 - 2: 19 25 52 67 46 52 19 46 25
                screen = s.Do(Next, "wait 2", "screen");
                Assert.Contains("txtLevel \"Novice 1 - 2\"", screen);
                Assert.DoesNotContain("btnSkip", screen);
                // Two moves are made, so 52 pulses as the next step and Undo becomes available.
                after = s.Do(Drag(screen, 19, 25, 52), "screen");
                Assert.True(Start(after, 19));
                Assert.True(Pulses(after, 52));
                Assert.Contains("btnUndo [button]", after);
                after = s.Do("tap " + Buttons + "btnUndo", "screen");
                // Undo takes back 25 to 52, leaving the finger on 25.
                Assert.True(Pulses(after, 25));
                // the line 19-25 is used up: back to 19 is refused
                after = s.Do(Drag(screen, 25, 19), "screen");
                Assert.True(Pulses(after, 25));
                // Reset clears the start and the pulse, and Undo is disabled again.
                after = s.Do("tap " + Buttons + "btnReset", "screen");
                Assert.False(Start(after, 19));
                Assert.False(Pulses(after, 25));
                Assert.Contains("btnUndo [button, disabled]", after);

                // the hint starts over and takes only the stored path, from its first node
                s.Do(Drag(screen, 25, 52));
                // The hint costs gold, can be used once, and restarts the board with the stored
                // path's first node, 19, pulsing.
                after = s.Do("tap " + Buttons + "btnHint", "wait 1", "screen");
                Assert.Contains("txtGold \"220\"", after);
                Assert.Contains("btnHint [button, disabled]", after);
                Assert.False(Start(after, 25));
                Assert.True(Pulses(after, 19));
                // After the hint, a drag that starts off the path's first node does not set a
                // start.
                after = s.Do(Drag(screen, 25, 52), "screen");
                Assert.False(Start(after, 25));
                after = s.Do(Play(screen, Level(1, 1)), "wait 2", "screen");
                Assert.Contains("LevelSettleMentView <LevelSettlementView>", after);
            }
        }

        [Fact]
        public void TheFirstLevelOfEachKindShowsItsGuidePage()
        {
            using (var s = new HostSession(Unlocked()))
            {
                string screen = s.Do("wait 6", "tap " + Home + "group/ONESTROKE", "wait 2", "screen");
                screen = s.Do(Play(screen, Level(1, 0)), "wait 2", Next, "wait 2", "screen");
                s.Do(Play(screen, Level(1, 1)), "wait 2", Next);

                // several lines (Novice 1 - 3), one-way lines (- 4), wormholes (- 5), switches (Regular 1 - 1): the
                // dialog over the board shows the kind's page, the board takes no move until it is closed
                var kinds = new[] { Tuple.Create(1, 2, 0), Tuple.Create(1, 3, 1), Tuple.Create(1, 4, 3), Tuple.Create(2, 0, 2) };
                foreach (Tuple<int, int, int> kind in kinds)
                {
                    screen = s.Do("wait 1", "screen");
                    Assert.Contains("indicator" + kind.Item3 + " [#F5315B]", screen);
                    // Exactly one of the four indicators is highlighted and the other three are
                    // grey.
                    Assert.Equal(3, Regex.Matches(screen, "indicator\\d \\[#C2C8D6\\]").Count);
                    OneStrokeLevelData level = Level(kind.Item1, kind.Item2);
                    int first = level.getSteps()[0], second = level.getSteps()[1];
                    // With the guide dialog open, the level's own first move does not register.
                    Assert.False(Start(s.Do(Drag(screen, first, second), "screen"), first));
                    screen = s.Do("tap " + Guide + "btnClose", "wait 1", "screen");
                    Assert.DoesNotContain("OnestrokeUserGuideView", screen);
                    screen = s.Do(Play(screen, level), "wait 2", "screen");
                    Assert.Contains("LevelSettleMentView <LevelSettlementView>", screen);
                    s.Do(Next, "wait 2");
                }
                // a page is shown once: Regular 1 - 2 has several one-way lines, and no dialog
                screen = s.Do("wait 1", "screen");
                Assert.Contains("txtLevel \"Regular 1 - 2\"", screen);
                Assert.DoesNotContain("OnestrokeUserGuideView", screen);
            }
        }

        [Fact]
        public void TheDesignerSavesTheTappedPathWithItsWormholesSwitchesAndOneWayLines()
        {
            const string Tools = "Canvas/tools/";
            const string Nodes = "Canvas/OneStroke/NodesPanel/node";
            string folder = HostProcess.NewFolder();
            using (var s = new HostSession(folder, "OneStrokeLevelGenerator"))
            {
                // Loads chapter 5, level 0 into the designer from the two input fields.
                string screen = s.Do("type " + Tools + "input1 5", "type " + Tools + "input2 0", "tap " + Tools + "load", "screen");
                Assert.Contains("level \"第 5 章节第 0 关\"", screen);
                s.Do("type " + Tools + "input1 20", "type " + Tools + "input2 24", "tap " + Tools + "wormHole");
                s.Do("type " + Tools + "input1 40", "tap " + Tools + "trigger");
                screen = s.Do("type " + Tools + "input1 38", "type " + Tools + "input2 40", "tap " + Tools + "direction", "screen");
                Assert.Contains("node20 <OnstrokeGeneratorNodeController> [image onestroke-wormhole]", screen);
                Assert.Contains("node40 <OnstrokeGeneratorNodeController> [image onestroke-trigger]", screen);
                Assert.Contains("arrow [image onestroke-arrow]", screen);

                // 38 -> 40 along the arrow (the switch turns it), 42, 44 undone, 20 out at 24, 33, 42, 40 again
                foreach (int node in new[] { 38, 40, 42, 44 }) s.Do("tap " + Nodes + node);
                screen = s.Do("tap " + Tools + "undo", "screen");
                Assert.Contains("node44 <OnstrokeGeneratorNodeController> [image onestroke-unselected]", screen);
                Assert.Contains("38-40 <OneStrokeGeneratorLines>\n        arrow [image onestroke-arrow]\n        38-40\n", screen);
                Assert.DoesNotContain("42-44 <OneStrokeGeneratorLines>\n        arrow\n        42-44", screen);
                // Tapping 20 enters the wormhole, so the path leaves at 24. This is why the saved
                // steps hold 24 where 20 was tapped.
                foreach (int node in new[] { 20, 33, 42, 40 }) s.Do("tap " + Nodes + node);
                screen = s.Do("tap " + Tools + "save", "screen");
                Assert.Contains("toast \"保存成功 第5章节第0关\"", screen);
            }

            // the chapter file, read as the game reads a section
            var chapter = JsonHelper.DeserializeObject<OneStrokeChapterData>(File.ReadAllText(Path.Combine(folder, "OneStroke", "OneStrokeChapterData_5.json")));
            Assert.Equal(5, chapter.getChapterIndex());
            OneStrokeLevelData level = Assert.Single(chapter.getLevels());
            Assert.Equal(0, level.getLevelIndex());
            Assert.Equal(new[] { 38, 40, 42, 24, 33, 42, 40 }, level.getSteps());
            Dictionary<int, OneStrokeNode> nodes = level.getNodes();
            // Only the nodes on the path or in the wormhole are saved, not the unused node 44.
            Assert.Equal(new[] { 20, 24, 33, 38, 40, 42 }, nodes.Keys.OrderBy(n => n));
            Assert.Equal(new[] { 40 }, nodes[38].getNextIndexsOneWay());
            Assert.True(nodes[40].isTriggerToChangeDirection());
            // The path runs 40-42 twice, so 40 lists 42 once for each line.
            Assert.Equal(new[] { 42, 42 }, nodes[40].getNextIndexsTwoWay());
            Assert.Equal(new[] { 20, 33, 40, 40 }, nodes[42].getNextIndexsTwoWay().OrderBy(n => n));
            Assert.Equal(24, nodes[20].getWormHoleIndex());
            // The wormhole is saved on both ends, each pointing at the other.
            Assert.Equal(20, nodes[24].getWormHoleIndex());
            Assert.Equal(new[] { 33 }, nodes[24].getNextIndexsTwoWay());
        }

        /// <summary>The game scene with a built-in level, its guide pages already seen.</summary>
        static OneStrokeLevelLoader Load(int section, int level)
        {
            LevelRuleTests.NewPlayer();
            // Marks every guide page as seen, so no dialog blocks the board when the level starts.
            foreach (string key in new[] { OnestrokeUserGuideView.KEY_GUIDE_SHOWN_MORETHANONELINE, OnestrokeUserGuideView.KEY_GUIDE_SHOWN_WORMHOLE, OnestrokeUserGuideView.KEY_GUIDE_SHOWN_DIRECTION, OnestrokeUserGuideView.KEY_GUIDE_SHOWN_TRIGGERHOLE })
                HPrefs.SetValue(key, true);
            LevelManager.gameType = GameType.ONESTROKE;
            // The scene reads the game, section and level from these LevelManager statics when it
            // starts, so they are set before Shell.Start.
            LevelManager.currentSection = section;
            LevelManager.currentLevel = level;
            Shell.Start("OneStrokeLevelLoader").Execute("wait 0.1");
            return OneStrokeLevelLoader.instance;
        }

        /// <summary>The finger entering a node: the move is made when the rules allow it.</summary>
        static bool Move(OneStrokeLevelLoader loader, int node)
        {
            // Does what the finger does on entering a node: the move is made only when
            // canGoToIndex allows it, and the result reports whether it was made.
            if (!loader.canGoToIndex(node)) return false;
            loader.gotoNode(node);
            return true;
        }

        static int Current(OneStrokeLevelLoader loader) { return loader.getCurrentFingerNodeController().getNode().getNodeIndex(); }

        /// <summary>
        /// Looks up the line object by its "a-b" name under the lines panel.
        /// </summary>
        static OneStrokeNodeLines Lines(string key) { return Shell.Find("Canvas/OneStroke/NodeLinesPanel/" + key).GetComponent<OneStrokeNodeLines>(); }

        [Fact]
        public void EachLineIsDrawnOnceAndUndoGivesItBack()
        {
            using (new HostRun(null))
            {
                // 21-23 twice, 23-58, 58-21
                OneStrokeLevelLoader loader = Load(1, 2);
                // The first move only places the finger, which makes 21 the start.
                Assert.True(Move(loader, 21));
                Assert.False(Move(loader, 21));
                Assert.True(Move(loader, 23));
                Assert.True(Move(loader, 21));
                // Both 21-23 lines are used, so a third pass is refused. Node 22 is refused as
                // well.
                Assert.False(Move(loader, 23));
                Assert.False(Move(loader, 22));
                // Undo takes back one line, and the finger returns to 23 with that line free
                // again.
                loader.undo(null);
                Assert.Equal(23, Current(loader));
                Assert.True(Move(loader, 21));
                Assert.True(Move(loader, 58));
                // The progress for section 1 stays 0 until the level's last line is drawn, and
                // then it becomes 1.
                Assert.Equal(0, LevelManager.getProgress(1));
                Assert.True(Move(loader, 23));
                Assert.Equal(1, LevelManager.getProgress(1));
            }
        }

        [Fact]
        public void AOneWayLineIsDrawnAlongItsArrowOnlyHoweverManyLinesItHas()
        {
            using (new HostRun(null))
            {
                // one line 24 -> 60
                OneStrokeLevelLoader loader = Load(1, 3);
                Assert.True(Move(loader, 60));
                // The single line runs 24 -> 60 only, so going back from 60 is refused.
                Assert.False(Move(loader, 24));
                Assert.True(Move(loader, 20));
                Assert.True(Move(loader, 24));
                Assert.True(Move(loader, 60));

                // two lines 28 -> 34
                loader = Load(2, 1);
                Assert.True(Move(loader, 34));
                // Neither of the two 28 -> 34 lines can be drawn against its arrow, including
                // after one of them has been used along it.
                Assert.False(Move(loader, 28));
                Assert.True(Move(loader, 70));
                Assert.True(Move(loader, 64));
                Assert.True(Move(loader, 28));
                Assert.True(Move(loader, 34));
                Assert.False(Move(loader, 28));
            }
        }

        [Fact]
        public void AWormholeLeadsOutOfItsPartner()
        {
            using (new HostRun(null))
            {
                // 19 37 22(out at 58) 61 43 58(out at 22) 19
                OneStrokeLevelLoader loader = Load(1, 4);
                Assert.True(Move(loader, 19));
                Assert.True(Move(loader, 37));
                Assert.True(Move(loader, 22));
                // Entering 22 moves the finger straight out at its partner 58.
                Assert.Equal(58, Current(loader));
                // From 58 the move to 19 is refused at this point.
                Assert.False(Move(loader, 19));
                // Undo takes back the wormhole jump together with the move into 22.
                loader.undo(null);
                Assert.Equal(37, Current(loader));
                Assert.True(Move(loader, 22));
                Assert.True(Move(loader, 61));
                Assert.True(Move(loader, 43));
                Assert.True(Move(loader, 58));
                // Entering 58 leads out at 22, from where 19 closes the path.
                Assert.Equal(22, Current(loader));
                Assert.True(Move(loader, 19));
                Assert.Equal(1, LevelManager.getProgress(1));
            }
        }

        [Fact]
        public void ASwitchTurnsTheArrowsOfItsLinesAndUndoTurnsThemBack()
        {
            using (new HostRun(null))
            {
                // the switch 40 with the line 60 -> 40: from 40 to 60 only after passing 40
                OneStrokeLevelLoader loader = Load(2, 0);
                Assert.True(Move(loader, 40));
                // The only line from 40 to 60 points at 40, so this move is refused before the
                // switch has been passed.
                Assert.False(Move(loader, 60));
                // After refresh the next move places the finger again as a new start.
                loader.refresh(null);
                Assert.True(Move(loader, 20));
                Assert.True(Move(loader, 56));
                Assert.True(Move(loader, 40));
                // The finger entered 40 after the start, which turned the line's arrow, so 40 to
                // 60 is now allowed.
                Assert.True(Move(loader, 60));

                // the switch 40 with 22 -> 40 and 58 -> 40
                loader = Load(2, 3);
                Assert.True(Move(loader, 22));
                Assert.True(Lines("40-58").canGoToIndex(40));
                Assert.True(Move(loader, 40));
                // Entering switch 40 turns the arrow of 40-58 from 40 toward 58.
                Assert.True(Lines("40-58").canGoToIndex(58));
                Assert.False(Lines("40-58").canGoToIndex(40));
                // Undo leaves the switch, and the arrow turns back toward 40.
                loader.undo(null);
                Assert.True(Lines("40-58").canGoToIndex(40));
                Assert.False(Lines("40-58").canGoToIndex(58));
                Assert.True(Move(loader, 40));
                Assert.True(Move(loader, 58));
                Assert.True(Move(loader, 38));
                Assert.True(Move(loader, 40));
                Assert.True(Move(loader, 42));
                // The whole path is drawn, so the progress for section 2 becomes 1.
                Assert.Equal(1, LevelManager.getProgress(2));
            }
        }
    }
}
