/*
 * Plays the game through scripted commands (wait, tap, screen) and checks both the screen dump and
 * the logged side-effect lines such as [analytics], [open url], [mail], [share] and [clipboard].
 * The folder from HostProcess.NewFolder holds the saved state. Each HostProcess.Run on that folder
 * is one start of the program, so a later Run on the same folder acts as the restart that must
 * find what an earlier one saved. A HostSession keeps a single program running across its Do
 * calls. The last test skips the screen and drives GamePlayTimeLogic directly inside a HostRun.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Xunit;

namespace Game.Tests
{
    /// <summary>Settings, language, test info, player level, rate-us and the first-run dialogs, through the program.</summary>
    public class SettingsTests
    {
        /// <summary>
        /// Every screen path starts from this root; OpenSettings is the Home tap that opens the
        /// settings view.
        /// </summary>
        const string Root = "HawkMain/CanvasRoot/";
        const string Setting = Root + "SettingView/";
        const string OpenSettings = "tap " + Root + "HomeView/btnSetting";

        [Fact]
        public void SoundAndPushSwitchedOffStayOffAfterARestart()
        {
            string folder = HostProcess.NewFolder();
            // The first run only reads the screen, to prove both switches start on.
            string screen = HostProcess.Run(folder, "wait 6", OpenSettings, "wait 1", "screen");
            Assert.Contains("toggleSound [on]", screen);
            Assert.Contains("toggleNotification [on]", screen);
            // The second run flips both switches and reads nothing, so the third run below can
            // only see off if the change was saved.
            HostProcess.Run(folder, "wait 6", OpenSettings, "wait 1", "tap " + Setting + "toggleSound", "tap " + Setting + "toggleNotification");

            screen = HostProcess.Run(folder, "wait 6", OpenSettings, "wait 1", "screen");
            Assert.Contains("toggleSound [off]", screen);
            Assert.Contains("toggleNotification [off]", screen);
        }

        [Fact]
        public void APickedLanguageRenamesWhatIsOnScreenAndStaysAfterARestart()
        {
            string folder = HostProcess.NewFolder();
            using (var s = new HostSession(folder))
            {
                // opening the list shows the language in use and changes nothing
                string screen = s.Do("wait 6", OpenSettings, "wait 1", "tap " + Setting + "btnLanguage", "wait 1", "screen");
                // The entry's state line is followed by its Label line one indent deeper, so
                // matching across the newline ties each label to its own entry.
                Assert.Contains("en [on]\n          Label \"English\"", screen);
                Assert.Contains("zh [off]\n          Label \"中文简体\"", screen);
                // Opening the list alone must log no language analytics; only a pick does.
                Assert.DoesNotContain("language_click", screen);

                screen = s.Do("tap " + Root + "LanguageSettingView/content/zh", "wait 1", "tap " + Root + "LanguageSettingView/btnBack", "wait 1", "screen");
                Assert.Contains("[analytics] language_click click=zh", screen);
                Assert.Contains("txtLanguageType \"中文简体\"", screen);
                Assert.Contains("txtGameName \"折纸\"", screen);
                Assert.Contains("Text \"未解锁\"", screen);
                Assert.DoesNotContain("txtGameName \"Kami\"", screen);
                Assert.DoesNotContain("LOCKED", screen);
            }
            // The session is disposed first, so this fresh Run is the restart and must still show
            // the picked language.
            string again = HostProcess.Run(folder, "wait 6", OpenSettings, "wait 1", "screen");
            Assert.Contains("txtGameName \"折纸\"", again);
            Assert.Contains("txtLanguageType \"中文简体\"", again);
        }

        [Fact]
        public void RateMailInviteAndCopyHandTheStoreMailShareAndClipboardWhatTheSettingsShow()
        {
            using (var s = new HostSession(HostProcess.NewFolder()))
            {
                string screen = s.Do("wait 6", OpenSettings, "wait 1", "screen");
                // The device id is taken from the screen so the mail body and clipboard lines can
                // be checked against the same value; a failed match gives "" and stops the test at
                // the next assert.
                string id = Regex.Match(screen, "deviceID \"(\\w+)\"").Groups[1].Value;
                Assert.NotEmpty(id);
                Assert.Contains("version \"Puzzlebox V1.4.0\"", screen);

                // The four taps run in one Do, so their log lines arrive in tap order in one
                // output.
                string output = s.Do("tap " + Setting + "btnRateus", "tap " + Setting + "btnFeedback", "tap " + Setting + "btnInvite", "tap " + Setting + "btnCopy");
                Assert.Contains("[analytics] setting_rateus\n[open url] https://play.google.com/store/apps/details?id=com.example.puzzlebox.puzzles\n", output);
                Assert.Contains("[mail] to: support@game-studio.example | subject: PuzzleBox V1.4.0 Android | body: ", output);
                // The mail body is logged on one line with literal backslash-n separators, which
                // is why the C# string escapes the backslash.
                Assert.Contains("\\nUDID=" + id + "\\n", output);
                Assert.Contains("\\nScreen=1080x1920\\n", output);
                Assert.Contains("[share] text: I have solved a puzzle in Puzzle Box!", output);
                Assert.Contains("[clipboard] " + id + "\n", output);
            }
        }

        [Fact]
        public void TheSecretTapOrderOpensTheTestInfoWithTheConfigVersions()
        {
            using (var s = new HostSession(HostProcess.NewFolder()))
            {
                s.Do("wait 6", OpenSettings, "wait 1");
                // a wrong tap starts the order again (from its second step when it is the first one's corner)
                foreach (char corner in "00221333") s.Do("tap " + Setting + "testCorner" + corner);
                // The first tap string breaks the order, so the test info must not open.
                Assert.DoesNotContain("TestInfoView", s.Do("wait 1", "screen"));
                // This string holds misses and then the whole order, proving that a restarted
                // order can still finish.
                foreach (char corner in "00200221133") s.Do("tap " + Setting + "testCorner" + corner);
                string screen = s.Do("wait 1", "screen");
                Assert.Contains("levelVersion \"L-1\"", screen);
                Assert.Contains("dataVersion \"D-1\"", screen);

                Assert.DoesNotContain("TestInfoView", s.Do("tap " + Root + "TestInfoView/btnClose", "wait 1", "screen"));
            }
        }

        [Fact]
        public void PlayerLevelShowsTheSavedLevelAndHomeItsExperience()
        {
            string folder = HostProcess.NewFolder();
            // A first run creates the save; EditGameData then sets level 3 and 5 experience before
            // the session loads them.
            HostProcess.Run(folder, "wait 6");
            HostProcess.EditGameData(folder, data => { data["player"]["level"] = 3; data["player"]["exp"] = 5; });
            using (var s = new HostSession(folder))
            {
                string screen = s.Do("wait 6", "tap " + Root + "HomeView/btnPlayerExp", "wait 1", "screen");
                Assert.Contains("txtLevel \"LV.3\"", screen);
                // Only the current value 5 is checked; the slider maximum after the slash is left
                // open.
                Assert.Contains("sliderPlayerExp [slider 5/", screen);
                // The indentation ties playerLevel "3" to the PlayerLevelView node and not to
                // another level label.
                Assert.Contains("PlayerLevelView <PlayerLevelView>\n      btnClose [button]\n      playerLevel \"3\"", screen);
                Assert.DoesNotContain("PlayerLevelView", s.Do("tap " + Root + "PlayerLevelView/btnClose", "wait 1", "screen"));
            }
        }

        [Fact]
        public void RateUsComesBackOnHomeAfterFifteenMinutesOfPlayAndOpensTheStorePage()
        {
            using (var s = new HostSession(HostProcess.NewFolder()))
            {
                // A Blocks game is started so that the following wait counts as play time.
                s.Do("wait 6", "tap " + Root + "HomeView/group/BLOCKS", "wait 2");
                // 900 seconds is the fifteen minutes of play; going back Home is what brings up
                // the rate-us view.
                string screen = s.Do("wait 900", "tap " + Root + "GameView/btnHome", "wait 3", "screen");
                Assert.Contains("RateusView <RateusView>", screen);

                string output = s.Do("tap " + Root + "RateusView/btnRateus", "wait 1", "screen");
                Assert.Contains("[analytics] POPUP_rateus click=rate\n[open url] https://play.google.com/store/apps/details?id=com.example.puzzlebox.puzzles\n", output);
                Assert.DoesNotContain("RateusView", output);
            }
        }

        [Fact]
        public void TheNewPlayerRewardAndTheNewFeaturesShowOnce()
        {
            string folder = HostProcess.NewFolder();
            // A first start in a new folder shows the new-player reward.
            Assert.Contains("messageText \"50 coins\"", HostProcess.Run(folder, "wait 2", "screen"));

            // an upgrade from an older version tells of the games not played yet, once
            HostProcess.EditPrefs(folder, prefs => prefs["VersionCode"] = "1.3.2");
            Assert.Contains("messageText \"Kami, Dot Line, Connect, Huedoku, Tangram, Blocks, Number Link, One Stroke, Rolling Ball, Plumber\"",
                HostProcess.Run(folder, "wait 2", "screen"));
            // A third start with the same prefs shows no toast, so both messages are one-time.
            Assert.DoesNotContain("Toast(Clone)", HostProcess.Run(folder, "wait 2", "screen"));
        }

        [Fact]
        public void RateUsIsDueAfterThePlayTimeUntilClosedOrRated()
        {
            using (new HostRun(null))
            {
                var logic = MonoSingleton<GamePlayTimeLogic>.Instance;
                // With one second short the rate-us is not due, and with exactly the interval it
                // is, so NeedShow compares with greater-or-equal.
                GameData.SingleGamePlayTime = LocalGlobalSetting.RATEUS_INTERVAL_TIME - 1;
                Assert.False(logic.NeedShow());
                GameData.SingleGamePlayTime++;
                Assert.True(logic.NeedShow());

                // closed: due again after as long again; rated: never again
                logic.ResetSingleGamePlayTime();
                // ResetSingleGamePlayTime sets the timer back, so closing the view makes it wait a
                // full interval again.
                Assert.False(logic.NeedShow());
                GameData.SingleGamePlayTime = LocalGlobalSetting.RATEUS_INTERVAL_TIME;
                logic.DoRateUs();
                // Even with a full interval played, DoRateUs keeps the rate-us from ever being
                // due.
                Assert.False(logic.NeedShow());
            }
        }
    }
}
