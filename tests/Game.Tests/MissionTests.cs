/*
 * Missions are checked two ways: through the program in its own process, where play, waits and
 * taps on the mission view are read back from the printed screen, and in this process against the
 * task classes. Their state lives in saved values keyed by mission, such as its day, progress and
 * claim, so a test can move a mission's day into the past between runs or within one. Row cuts one
 * mission's subtree out of the screen text so an assertion cannot match a neighbouring row.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Hawk;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Missions from the home and game screens: progress from play, claims for coins or hint discounts, the next
    /// day; and the rules they rest on.</summary>
    public class MissionTests
    {
        const string Game = "HawkMain/CanvasRoot/GameView/";
        const string Missions = "HawkMain/CanvasRoot/MissionView/";
        const string Rows = Missions + "viewPort/content/";
        /// <summary>
        /// A whole tap command for the game screen's hint button.
        /// </summary>
        const string Hint = "tap " + Game + "buttons/btnHint";

        /// <summary>A mission row as the screen shows it.</summary>
        static string Row(string screen, string name)
        {
            // A row starts on a line indented 10 spaces with its name and " <", and runs across
            // lines, thanks to Singleline, until the next line indented 10 spaces or fewer; its
            // deeper-indented children stay in the match.
            Match row = Regex.Match(screen, "\n {10}" + Regex.Escape(name) + " <.*?(?=\n {0,10}\\S)", RegexOptions.Singleline);
            Assert.True(row.Success, "no row " + name);
            return row.Value;
        }

        [Fact]
        public void PlayFillsTheMissionsAndADoneOneIsClaimedOnce()
        {
            using (HostSession s = BlocksTests.PastTheGuide(HostProcess.NewFolder()))
            {
                // three levels done, three hints used (250 - 90 coins, + 20 for player level 1), a minute in the game
                s.Do(Hint, "wait 1");
                BlocksTests.Solve(s, 1, 1);
                s.Do("tap HawkMain/CanvasRoot/LevelSettleMentView/btnNext", "wait 2", Hint, "wait 1", Hint, "wait 1");
                BlocksTests.Solve(s, 1, 2);
                // wait 60 supplies the minute that DailyGameTime shows as 1 of 10.
                string screen = s.Do("tap HawkMain/CanvasRoot/LevelSettleMentView/btnNext", "wait 60", "tap " + Game + "btnMission/missionBtn", "wait 1", "screen");
                Assert.Contains("textGold \"180\"", screen);
                // No video has been watched yet.
                Assert.Contains("progress \"0/3\"", Row(screen, "DailyVideo"));
                Assert.Contains("progress \"3/3\"", Row(screen, "DailyHint"));
                Assert.Contains("claim [button]", Row(screen, "DailyHint"));
                Assert.Contains("progress \"3/3\"", Row(screen, "DailyLevelComplete"));
                Assert.Contains("progress \"1/10\"", Row(screen, "DailyGameTime"));
                Assert.Contains("progress \"3/10\"", Row(screen, "LevelComplete"));
                Assert.Contains("progress \"1/5\"", Row(screen, "LevelUp"));
                // The first unlock row offers goNow instead of a claim.
                Assert.Contains("goNow [button]", Row(screen, "Unlock(Clone)[0]"));

                // coins fly in, then the count goes up and the row is finished
                screen = s.Do("tap " + Rows + "DailyLevelComplete/panelAction/claim", "wait 0.5", "screen");
                // Half a second after the claim the fly panel shows its coins, coin[4] among them,
                // while the count still reads 180; two seconds on it reads 200, the 20 coin
                // reward, and the panel is gone.
                Assert.Contains("coin[4] [image coin]", screen.Substring(screen.IndexOf("FlyPanel(Clone)")));
                Assert.Contains("textGold \"180\"", screen);
                screen = s.Do("wait 2", "screen");
                Assert.Contains("textGold \"200\"", screen);
                Assert.DoesNotContain("FlyPanel(Clone)", screen);
                Assert.Contains("panelFinish", Row(screen, "DailyLevelComplete"));

                // the hint row gives half-price hints, shown big before it is finished
                screen = s.Do("tap " + Rows + "DailyHint/panelAction/claim", "wait 1", "screen");
                // The hint row's reward is shown as a big half-price picture, gone again within
                // three seconds.
                Assert.Contains("oneSpriteImage [image gift-big-free50]", screen.Substring(screen.IndexOf("MissionPropAnimView")));
                Assert.DoesNotContain("MissionPropAnimView", s.Do("wait 3", "screen"));

                // a video adds coins and counts for the daily videos
                screen = s.Do("tap " + Missions + "btnVideo/videoButton", "wait 2", "screen");
                // The program prints the rewarded video as watched; the count rises by 20 and
                // DailyVideo moves to 1/3.
                Assert.Contains("[ads] rewarded video MissonReward watched to the end", screen);
                Assert.Contains("textGold \"220\"", screen);
                Assert.Contains("progress \"1/3\"", Row(screen, "DailyVideo"));

                // claimed rows stay finished
                screen = s.Do("tap " + Missions + "btnClose", "wait 1", "tap " + Game + "btnMission/missionBtn", "wait 1", "screen");
                // After closing and reopening the view, both claimed rows are finished and have no
                // action panel.
                foreach (string row in new[] { "DailyLevelComplete", "DailyHint" })
                {
                    Assert.Contains("panelFinish", Row(screen, row));
                    Assert.DoesNotContain("panelAction", Row(screen, row));
                }
                screen = s.Do("tap " + Missions + "btnClose", "wait 1", "screen");
                Assert.Contains("txtGold \"220\"", screen);
                // The hint now costs 15, half the 30 a hint took before, from the hint row's
                // reward.
                Assert.Contains("txtHintCoint \"15\"", screen);
            }
        }

        [Fact]
        public void TheNextDayTheDailyMissionsStartAgainAndMilestonesStay()
        {
            string folder = HostProcess.NewPlayer();
            // yesterday three levels were done and their reward claimed; the player is at level 5
            HostProcess.EditPrefs(folder, prefs =>
            {
                // The saved day uses the yyyy-MM-dd form the task reads; yesterday's date makes it
                // an earlier day.
                prefs["TASK_DAY_dailyLevelComplete"] = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
                prefs["TASK_PROGRESS_dailyLevelComplete"] = "3";
                prefs["TASK_CLAIMED_dailyLevelComplete"] = "true";
            });
            // The player's level is set inside the game data JSON.
            HostProcess.EditGameData(folder, data => data["player"]["level"] = 5);

            using (var s = new HostSession(folder))
            {
                // Yesterday's claimed three levels are dropped: the daily row is back to 0/3 with
                // goNow, while LevelUp shows 5/5 from level 5.
                string screen = s.Do("wait 6", "tap HawkMain/CanvasRoot/HomeView/btnMission/missionBtn", "wait 1", "screen");
                Assert.Contains("progress \"0/3\"", Row(screen, "DailyLevelComplete"));
                Assert.Contains("goNow [button]", Row(screen, "DailyLevelComplete"));
                Assert.Contains("progress \"5/5\"", Row(screen, "LevelUp"));

                // a milestone claimed lights a star and shows the next one
                screen = s.Do("tap " + Rows + "LevelUp/panelAction/claim", "wait 3", "screen");
                Assert.Contains("textGold \"300\"", screen);
                string levelUp = Row(screen, "LevelUp");
                // The claimed milestone moves on to level 10, with 5/10 as progress.
                Assert.Contains("Des \"Reach player level 10\"", levelUp);
                Assert.Contains("progress \"5/10\"", levelUp);
                Assert.Contains("star0 [image star]", levelUp);
                // star1 has nothing after its name on its line, so it shows no image while star0
                // shows one.
                Assert.Contains("star1\n", levelUp);
            }
        }

        [Fact]
        public void DailyMissionsCountToTheirTargetAreClaimedOnceAndStartAgainOnAnotherDay()
        {
            using (new HostRun(null))
            {
                LevelRuleTests.NewPlayer();
                int newRewards = 0;
                // Counts TASK_NEW_REWARD events raised from here on.
                Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.TASK_NEW_REWARD, e => newRewards++);
                // -1 means no mission can be claimed.
                Assert.Equal(-1, MonoSingleton<TaskManager>.Instance.getFirstRewardIndex());
                TaskDataDailyHint.update();
                TaskDataDailyHint.update();
                Assert.Equal(enTaskStatus.NOT_COMPLETED, TaskDataDailyHint.getStatus());
                TaskDataDailyHint.update();
                // The third update reaches the target of 3, and the first claimable index becomes
                // 1.
                Assert.Equal(enTaskStatus.CAN_CLAIM, TaskDataDailyHint.getStatus());
                Assert.Equal(1, MonoSingleton<TaskManager>.Instance.getFirstRewardIndex());
                TaskDataDailyHint.claim();
                TaskDataDailyHint.update();
                // An update after the claim still counts, to 4, but the status stays FINISHED.
                Assert.Equal(4, TaskDataDailyHint.getProgress());
                Assert.Equal(enTaskStatus.FINISHED, TaskDataDailyHint.getStatus());
                // One event in all, and no new reward is left once claimed.
                Assert.Equal(1, newRewards);
                Assert.False(MonoSingleton<TaskManager>.Instance.hasNewReward());

                // Moving the saved day back one day is enough: progress and status read 0 and
                // NOT_COMPLETED.
                HPrefs.SetValue("TASK_DAY_dailyHint", DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"));
                Assert.Equal(0, TaskDataDailyHint.getProgress());
                Assert.Equal(enTaskStatus.NOT_COMPLETED, TaskDataDailyHint.getStatus());
            }
        }

        [Fact]
        public void MilestonesMoveToTheNextTargetOnEachClaimAndAGameUnlockIsClaimedOnce()
        {
            using (new HostRun(null))
            {
                LevelRuleTests.NewPlayer();
                Assert.Equal(enTaskStatus.NOT_COMPLETED, TaskDataUnlock.getStatus(GameType.NUMBERLINK));
                // An unlock through level-up makes the NUMBERLINK row claimable.
                GameData.GetGameUnLockData().DoUnlockGame("NUMBERLINK", enUnlockGameType.levelup);
                Assert.Equal(enTaskStatus.CAN_CLAIM, TaskDataUnlock.getStatus(GameType.NUMBERLINK));
                TaskDataUnlock.claim(GameType.NUMBERLINK);
                Assert.Equal(enTaskStatus.FINISHED, TaskDataUnlock.getStatus(GameType.NUMBERLINK));

                // After SetDefaultValue(20, 0, 250), targets 5, 10 and 20 are each claimable in
                // turn, one claim moving to the next.
                GameData.GetPlayerData().SetDefaultValue(20, 0, 250);
                foreach (int target in new[] { 5, 10, 20 })
                {
                    Assert.Equal(target, TaskDataLevelUp.getCurrentTarget());
                    Assert.Equal(enTaskStatus.CAN_CLAIM, TaskDataLevelUp.getStatus());
                    TaskDataLevelUp.claim();
                }
                // Three claims light three stars and finish the milestone.
                Assert.Equal(3, TaskDataLevelUp.getCurrentStar());
                Assert.Equal(enTaskStatus.FINISHED, TaskDataLevelUp.getStatus());
                // The reset player has no levels done, so LevelComplete is not completed.
                Assert.Equal(enTaskStatus.NOT_COMPLETED, TaskDataLevelComplete.getStatus());
            }
        }
    }
}
