using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>The honor screen and the slot machine from Home and the game screen, and the rules they rest on: the
    /// honor rank of the levels done, the reward a spin picks.</summary>
    public class HonorSlotTests
    {
        /// <summary>
        /// Paths as the screen dump names them, from the root object down; a renamed object in the
        /// scene breaks every tap and assert that uses them.
        /// </summary>
        const string Home = "HawkMain/CanvasRoot/HomeView/";
        const string Slot = "HawkMain/CanvasRoot/SlotView/";

        [Fact]
        public void TheHonorTrackShowsTheRankOfTheLevelsDoneAndEachGamesSectionsAndLevels()
        {
            using (HostSession s = BlocksTests.PastTheGuide(HostProcess.NewFolder()))
            {
                for (int level = 1; level < 5; level++)
                {
                    BlocksTests.Solve(s, 1, level);
                    // Leaves the settlement screen so that the next level is on the game screen
                    // before the next Solve.
                    s.Do("tap HawkMain/CanvasRoot/LevelSettleMentView/btnNext", "wait 2");
                }
                string honor = s.Do("tap HawkMain/CanvasRoot/GameView/honorButton/honorBtn", "wait 1", "screen");
                // five levels done: the honors up to LV.5 are won, LV.5 is the current one, the next ones are grey
                Assert.Contains("honorIcon [image honor-3]\n", honor);
                // The dump nests children by indentation, so these multi-line asserts also pin the
                // depth and the order of the honor item's children.
                Assert.Contains("honorIcon [image honor-5]\n                levelDes\n                currentLevelPanel\n                  currentLevelText \"LV.5\"", honor);
                Assert.Contains("honorIcon [image honor-8-gray]\n                levelDes \"LV.8\"", honor);
                // Only the current honor carries the panel, so a second match means two ranks are
                // marked as current.
                Assert.Single(Regex.Matches(honor, "currentLevelPanel"));
                // The cup and progress asserts below must read the Blocks block, not another
                // game's. If the title is missing, IndexOf gives -1 and Substring throws.
                string blocks = honor.Substring(honor.IndexOf("gameTitle \"Blocks\""));
                // One of the two section cups is won, as the next two asserts show.
                Assert.StartsWith("gameTitle \"Blocks\"\n          sectionDes \"1 / 2\"", blocks);
                Assert.Contains("SectionCupItem(Clone)[0] <SectionCupItem> [image cup]\n", blocks);
                Assert.Contains("SectionCupItem(Clone)[1] <SectionCupItem> [image cup-gray]", blocks);
                Assert.Contains("levelProgressDes \"5/10\"", blocks);
                Assert.Contains("gameTitle \"Kami\"\n          sectionDes \"0 / 2\"", honor);

                // Back closes the honor screen and returns to the game screen, not to Home.
                string game = s.Do("tap HawkMain/CanvasRoot/HonorView/btnBack", "wait 1", "screen");
                Assert.DoesNotContain("HonorView", game);
                Assert.Contains("txtLevel \"Regular 1 - 1\"", game);
            }
        }

        /// <summary>Spins the machine (after the given commands) and waits for the three reels to stop: they stop on one
        /// reward, which the title names; returns it.</summary>
        static string Spin(HostSession s, params string[] before)
        {
            // The seven-second wait covers the reels' spin. A shorter wait can read reels that
            // have not all stopped, and then the names differ.
            string screen = s.Do(before.Concat(new[] { "tap " + Slot + "panelNewPlayer/btnSpin", "wait 7", "screen" }).ToArray());
            // Starts at SlotView so that txtName objects in other views are not counted as reels.
            string slot = screen.Substring(screen.IndexOf("SlotView <SlotView>"));
            List<string> reels = Regex.Matches(slot, "txtName \"(\\w+)\"").Select(m => m.Groups[1].Value).ToList();
            Assert.Equal(3, reels.Count);
            // Assert.Single fails unless all three reels show the same reward.
            string reward = Assert.Single(reels.Distinct());
            string type;
            int value;
            Assert.True(reward.SplitReward(out type, out value));
            // The title the machine must show. For example, type "xp" with value 30 gives "30 xp",
            // and any type not named here gives "<value> coins".
            string title = type == "halfOff" ? "Hints 50% off" : type == "xp" ? value + " xp" : type == "oneMore" ? "OneMore & " + value + " coins" : value + " coins";
            Assert.Contains("txtRewardTit \"" + title + "\"", slot);
            return reward;
        }

        [Fact]
        public void TheGiftSpinsTheReelsToARewardAddsItSpinsAgainForAVideoThenCountsDown()
        {
            string folder = HostProcess.NewFolder();
            using (var s = new HostSession(folder))
            {
                // a new player's gift is ready
                Assert.Contains("statuImage [image timerReward]", s.Do("wait 6", "screen"));
                string reward = Spin(s, "tap " + Home + "giftPanel", "wait 1");
                string type;
                int value;
                reward.SplitReward(out type, out value);
                string screen = s.Do("wait 5", "screen");
                // A new player's Home shows 250 coins, so a coin reward of 20 must show "270".
                // Half off leaves 250, and xp is checked through the level instead.
                Assert.Contains(type == "xp" ? "txtLevel \"LV.1\"" : "txtCoin \"" + (type == "halfOff" ? 250 : 250 + value) + "\"", screen);

                // the video gives a second spin; then the machine closes and the gift counts down half an hour again
                Assert.Contains("[ads] rewarded video SlotRewardDouble watched to the end", s.Do("tap " + Slot + "panelDouble/btnWatchVideo", "wait 1"));
                Spin(s);
                screen = s.Do("wait 6", "screen");
                Assert.DoesNotContain("SlotView", screen);
                // A few seconds after closing, the half-hour countdown reads 29 minutes.
                Assert.Matches("txtTimeReward \"00:29:\\d\\d\"", screen);
                Assert.Contains("statuImage [image icon-giftbox-unclick]", screen);
                // While the gift counts down, tapping it does not open the machine.
                Assert.DoesNotContain("SlotView", s.Do("tap " + Home + "giftPanel", "wait 1", "screen"));
                if (type == "halfOff")
                {
                    // the hint price shows on the hint button, which a guide level hides until it is skipped
                    Assert.Contains("txtHintCoint \"15\"", s.Do("tap " + Home + "group/BLOCKS", "wait 2", "tap HawkMain/CanvasRoot/GameView/btnSkip", "screen"));
                }
            }

            // half an hour later (the time of the last gift set back) the gift is ready again
            HostProcess.EditPrefs(folder, prefs => prefs["PUZZLEBOX_LAST_GOT_TIMEREWARD"] = Newtonsoft.Json.JsonConvert.SerializeObject(DateTime.Now.AddMinutes(-31)));
            // A new process, so the edited prefs are read on its start.
            string again = HostProcess.Run(folder, "wait 6", "screen", "tap " + Home + "giftPanel", "wait 1", "screen");
            Assert.Contains("statuImage [image timerReward]", again);
            Assert.Contains("SlotView <SlotView>", again);
        }

        [Fact]
        public void TheRankIsTheLastHonorWhoseLevelCountIsDone()
        {
            using (new HostRun(null))
            {
                LevelRuleTests.NewPlayer();
                // A new player, with no levels done, exceeds no one.
                HonorManager.getUserExceed(null);
                Assert.Equal(0, HonorManager.getCurrentHonor());
                Assert.Equal(0, HonorManager.getPassedPlayers());

                // LV.1 and LV.3 reached with three levels; the rank last shown stays until it is set
                HonorManager.setLastHonor(0);
                for (int level = 0; level < 3; level++) LevelRuleTests.Complete(level);
                Assert.Equal(1, HonorManager.getCurrentHonor());
                Assert.Equal(0, HonorManager.getLastHonor());
                HonorManager.getUserExceed(null);
                int passed = HonorManager.getPassedPlayers();
                Assert.True(passed > 0);

                // ten levels: LV.8 is the last reached, and more players are exceeded
                for (int level = 3; level < 5; level++) LevelRuleTests.Complete(level);
                // The next five levels are counted in section 2, making ten in all.
                LevelManager.currentSection = 2;
                for (int level = 0; level < 5; level++) LevelRuleTests.Complete(level);
                // The rank is an index into getHonorLevels, not a level count.
                Assert.Equal(HonorManager.getHonorLevels().IndexOf(8), HonorManager.getCurrentHonor());
                HonorManager.getUserExceed(null);
                Assert.True(HonorManager.getPassedPlayers() > passed);
            }
        }

        [Fact]
        public void ASpinPicksARewardByItsWeightAndNeverOneOfWeightZero()
        {
            var setting = new TimedRewardSetting();
            setting.rewards.Add(new TimeRewardItem { rewardStr = "coin20", weight = 3 });
            setting.rewards.Add(new TimeRewardItem { rewardStr = "xp30", weight = 0 });
            setting.rewards.Add(new TimeRewardItem { rewardStr = "halfOff1", weight = 1 });
            // A fixed seed makes the counts repeatable from run to run.
            UnityEngine.Random.InitState(5);
            var counts = new int[3];
            for (int i = 0; i < 4000; i++)
            {
                int index;
                TimeRewardItem item = setting.GetLuckReward(out index);
                // The index given out must point at the item that is returned.
                Assert.Same(setting.rewards[index], item);
                counts[index]++;
            }
            Assert.Equal(0, counts[1]);
            // Weight 3 out of a total of 4 over 4000 picks expects about 3000. The range allows
            // 200 either way.
            Assert.InRange(counts[0], 2800, 3200);
        }
    }
}
