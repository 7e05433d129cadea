using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class LaunchTests
    {
        static readonly string[] GamesOn = { "Kami", "Dot Line", "Connect", "Huedoku", "Tangram", "Blocks", "Number Link", "One Stroke", "Rolling Ball", "Plumber" };

        [Fact]
        public void TheStartReachesHomeWithTheGamesThatAreOn()
        {
            string folder = HostProcess.NewFolder();
            string screen = HostProcess.Run(folder, "wait 2", "screen");

            Assert.DoesNotContain("LauncherView", screen);
            // HomeView must sit directly under CanvasRoot, by the dump's indentation.
            Assert.Contains("CanvasRoot\n    HomeView <HomeView>", screen);
            foreach (string name in GamesOn) Assert.Contains("txtGameName \"" + name + "\"", screen);
            // The eight-space indent matches the game buttons' depth only, so the same name
            // elsewhere in the dump does not count.
            foreach (string off in new[] { "FILL", "ESCAPE", "SUDOKU" }) Assert.DoesNotContain("        " + off + " [button]", screen);
            Assert.Contains("txtLevel \"LV.0\"", screen);
            // a new player: the configured initial coins, plus the first day's sign-in reward
            Assert.Contains("txtCoin \"250\"", screen);
            Assert.Contains("messageText \"50 coins\"", screen);
            // games above level 0 are locked; the others show their progress
            string numberLink = screen.Substring(screen.IndexOf("NUMBERLINK [button]"));
            // Searches only the text from the Number Link button up to the next game's button. A
            // missing name gives -1 and Substring throws.
            Assert.Contains("Text \"LOCKED\"", numberLink.Substring(0, numberLink.IndexOf("ONESTROKE")));
            Assert.Contains("txtLevelProgress \"0/10\"", screen);
        }

        [Fact]
        public void ARestartKeepsThePlayerDataAndTheLanguage()
        {
            string folder = HostProcess.NewFolder();
            // Runs long enough to reach Home and save the player before quitting.
            HostProcess.Run(folder, "wait 6");
            string prefs = File.ReadAllText(Path.Combine(folder, "PlayerPrefs.json"));
            Assert.Contains("PUZZLEBOX_GAMEDATA", prefs);

            // the language chosen in HPrefs names the games in it after the restart
            HostProcess.EditPrefs(folder, values => values["KEY_LANGUAGETYPE"] = "zh");
            string screen = HostProcess.Run(folder, "wait 2", "screen");
            Assert.Contains("txtCoin \"250\"", screen);
            // The coins stay 250 and no toast shows, so the restart does not give the sign-in
            // reward again.
            Assert.DoesNotContain("Toast(Clone)", screen);
            Assert.Contains("txtGameName \"折纸\"", screen);
            Assert.DoesNotContain("txtGameName \"Kami\"", screen);

            // saved game data that reads back as null: the start goes on with fresh game data
            HostProcess.EditPrefs(folder, values => values["PUZZLEBOX_GAMEDATA"] = "null");
            Assert.Contains("CanvasRoot\n    HomeView <HomeView>", HostProcess.Run(folder, "wait 2", "screen"));
        }
    }
}
