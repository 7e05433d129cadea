using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Hawk;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Local notifications when the app loses and regains the focus; the settlement share, the pause screen's
    /// ask-friends share and the invite; the rules of the notification conditions.</summary>
    public class NotificationShareTests
    {
        const string Settlement = "HawkMain/CanvasRoot/LevelSettleMentView/";

        /// <summary>Width and height of a PNG file.</summary>
        static (int, int) PngSize(string path)
        {
            byte[] png = File.ReadAllBytes(path);
            // \x89 is followed by 'P', which is not a hex digit, so the escape ends at 89. These
            // are the four opening bytes of the PNG signature.
            Assert.Equal("\x89PNG", new string(png.Take(4).Select(b => (char)b).ToArray()));
            // An 8-byte signature, a 4-byte length and the 4-byte "IHDR" type come first. So the
            // big-endian width sits at byte 16 and the height at byte 20.
            return (png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19], png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23]);
        }

        /// <summary>The image file a "[share]" line hands on, after checking the line's text and link.</summary>
        static string Shared(string output, string text, int from)
        {
            string url = "http://www.puzzle-server.example/api/puzzlebox/link?p=1&f=" + from;
            // text + "\\n" is a backslash and an n, not a line break, so the share line keeps the
            // text and link on one line. The link ends in f= the share's source: 1 settlement, 0
            // ask friends, 2 invite.
            Match m = Regex.Match(output, @"\[share\] text: " + Regex.Escape(text + "\\n" + url) + @" \| image: (\S+) \| url: " + Regex.Escape(url));
            Assert.True(m.Success, output);
            return m.Groups[1].Value;
        }

        [Fact]
        public void LeavingTheAppRegistersTheNoticesThatApplyAndComingBackClearsThem()
        {
            using (var s = new HostSession(HostProcess.NewFolder()))
            {
                // a new player leaves the first Blocks level unsolved, on a day without a solved level
                string output = s.Do("wait 6", "tap HawkMain/CanvasRoot/HomeView/group/BLOCKS", "wait 2", "focus off");
                Assert.Matches(@"\[notification\] #104 at \d{4}-\d\d-\d\d 21:00:00 every 1\.00:00:00: PuzzleBox: Come back and finish your level\.", output);
                Assert.Matches(@"\[notification\] #106 at \d{4}-\d\d-\d\d 20:00:00 every 1\.00:00:00: PuzzleBox: Solve a puzzle today!", output);
                // Only these two notices apply to this player. No other notice is registered.
                Assert.Equal(2, Regex.Matches(output, @"\[notification\] #").Count);

                output = s.Do("focus on");
                // Coming back clears all six ids whether they were registered or not. Only the 2
                // that were registered count as removed.
                Assert.Contains("[notification] clear 101, 102, 103, 104, 105, 106: 2 removed, 0 scheduled", output);
            }
        }

        [Fact]
        public void TheSettlementAndAskFriendsShareTheirPicturesWithALink()
        {
            string folder = HostProcess.NewFolder();
            using (HostSession s = BlocksTests.PastTheGuide(folder))
            {
                BlocksTests.Solve(s, 1, 1);
                string image = Shared(s.Do("tap " + Settlement + "btnShare", "wait 1"), "I have solved a puzzle in Puzzle Box!", 1);
                Assert.Equal(Path.Combine(folder, "levelsettlement_share.png"), image);
                Assert.Equal((1080, 1080), PngSize(image));
                // Sharing from the settlement does not open FacebookShareView.
                Assert.DoesNotContain("FacebookShareView", s.Do("screen"));

                // asking friends from the pause screen shares a screenshot once the pause screen is gone
                string output = s.Do("tap " + Settlement + "btnNext", "wait 2", "tap HawkMain/CanvasRoot/GameView/buttons/btnPause", "wait 1",
                    "tap HawkMain/CanvasRoot/PauseView/btnAskFriends", "wait 1");
                image = Shared(output, "Only 10% of people can solve this. Can you?", 0);
                Assert.Equal(Path.Combine(folder, "level_share.jpg"), image);
                Assert.Equal((1080, 1920), PngSize(image));
            }
        }

        [Fact]
        public void TheInviteSharesTheSharePictureWrittenOnce()
        {
            using (new HostRun(null))
            {
                var console = new StringWriter();
                TextWriter old = Console.Out;
                // The share output goes to the console, so it is caught here. The finally puts the
                // old writer back even when an assert fails.
                Console.SetOut(console);
                try
                {
                    // as the settings screen's invite button does
                    ShareManager.ShareResourceImage(ShareManager.GetShareText(enShareType.setting), enShareType.setting);
                    string image = Shared(console.ToString(), "I have solved a puzzle in Puzzle Box!", 2);
                    Assert.Equal(Path.Combine(Application.persistentDataPath, "share.png"), image);
                    Assert.Equal((100, 100), PngSize(image));
                    // The shared file is replaced by a 10 x 10 PNG. The second share keeps it, so
                    // the picture is written only when the file is absent.
                    File.WriteAllBytes(image, new Texture2D(10, 10).EncodeToPNG());
                    ShareManager.ShareResourceImage(ShareManager.GetShareText(enShareType.setting), enShareType.setting);
                    Assert.Equal((10, 10), PngSize(image));
                }
                finally
                {
                    Console.SetOut(old);
                }
            }
        }

        /// <summary>
        /// Holding lists the names in this array's order, and the expected strings follow it.
        /// </summary>
        static readonly BaseNotificationCondition[] Conditions =
        {
            new LevelUpNotification(), new SectionWillPassNotification(), new NoCoinsNotification(),
            new GiveUpGameNotification(), new MissionHasCollectNotification(), new NotActiveTodayCondition(),
        };

        static string Holding()
        {
            // The suffixes are cut so that "GiveUpGameNotification" reads "GiveUpGame".
            return string.Join(" ", Conditions.Where(c => c.CheckCondition()).Select(c => c.GetType().Name.Replace("Notification", "").Replace("Condition", "")));
        }

        /// <summary>The player enters a Blocks level of section 1, as LevelManager.playGame records it.</summary>
        static void Enter(int level)
        {
            GameData.SetLastPlayGame(GameType.BLOCKS);
            GameData.SetLastPlaySection(GameType.BLOCKS, 1);
            GameData.SetLastPlayLevel(GameType.BLOCKS, level);
            GameData.GetGameEnterLevelData().AddEnterLevel(GameType.BLOCKS, 1, level + 1);
        }

        [Fact]
        public void EachConditionHoldsOnlyWhenTheSavedDataSaysSo()
        {
            using (new HostRun(null))
            {
                LevelRuleTests.NewPlayer();
                // A new player has solved nothing today, so only NotActiveToday holds.
                Assert.Equal("NotActiveToday", Holding());

                // a level entered and left unsolved; once solved, the next level is only remembered, not given up
                Enter(0);
                Assert.Equal("GiveUpGame NotActiveToday", Holding());
                LevelRuleTests.Complete(0);
                Assert.Equal("", Holding());

                // two solved: 20 of the 30 xp to the next player level, one level short; three of five left in the section
                LevelRuleTests.Complete(1);
                Assert.Equal("LevelUp SectionWillPass", Holding());

                // three solved today: a mission to collect; the whole section solved: none left to finish
                LevelRuleTests.Complete(2);
                Assert.Equal("SectionWillPass MissionHasCollect", Holding());
                LevelRuleTests.Complete(3);
                LevelRuleTests.Complete(4);
                Assert.Equal("MissionHasCollect", Holding());

                // at the top player level there is no next one; fewer coins than a hint costs
                GameData.GetPlayerData().AddExp(1000000, enXpChangeType.chest);
                Assert.Equal("MissionHasCollect", Holding());
                // This adds the difference between the coins and hint cost - 1, so the player ends
                // one coin short of a hint. For example, 250 coins and a hint at 30 add -221 and
                // leave 29.
                GameData.GetPlayerData().AddCoin(GameData.GetHintCoin() - 1 - GameData.GetPlayerData().Coin, enCoinChangeType.levelup, false);
                Assert.Equal("NoCoins MissionHasCollect", Holding());
            }
        }

        [Fact]
        public void OneNoticeAMomentAndNoneWhenTheSwitchIsOff()
        {
            using (new HostRun(null))
            {
                LevelRuleTests.NewPlayer();
                var console = new StringWriter();
                TextWriter old = Console.Out;
                Console.SetOut(console);
                try
                {
                    var manager = MonoSingleton<LocalNotificationManager>.Instance;
                    manager.Initialize();
                    // level up and section pass are both at 19:00: the first one that holds takes the moment
                    LevelRuleTests.Complete(0);
                    LevelRuleTests.Complete(1);
                    // Losing the focus is what registers the notices.
                    UnityEngine.StandIn.Engine.SetFocus(false);
                    Assert.Contains("#101", console.ToString());
                    // Both 101 and 102 hold, and only 101 is registered.
                    Assert.DoesNotContain("#102", console.ToString());

                    HPrefs.SetValue("PUZZLEBOX_NOTIFICATION_SWITCH", false);
                    console.GetStringBuilder().Clear();
                    UnityEngine.StandIn.Engine.SetFocus(false);
                    // With the switch off, nothing is registered at all.
                    Assert.DoesNotContain("#", console.ToString());
                }
                finally
                {
                    Console.SetOut(old);
                }
            }
        }
    }
}
