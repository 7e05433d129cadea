using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Game.Tests
{
    /// <summary>The update on start against the game server stand-in (stubs/server/, served by python3 -m http.server):
    /// the newer game config with a section the built-in data lacks and the server settings, the start without the
    /// server or with a failing one, the next start from the cache.</summary>
    public class ServerTests
    {
        const string Home = "HawkMain/CanvasRoot/HomeView/";

        /// <summary>The stand-in's files (copied to the tests' output) served on 127.0.0.1 at a free port.</summary>
        sealed class StandInServer : IDisposable
        {
            /// <summary>
            /// The port is picked once, and both the URL and the python command below use it.
            /// </summary>
            public readonly string Url = "http://127.0.0.1:" + FreePort();
            readonly Process process;
            readonly StringBuilder log = new StringBuilder();

            public StandInServer(string folder)
            {
                var start = new ProcessStartInfo("python3", "-m http.server " + new Uri(Url).Port + " --bind 127.0.0.1")
                {
                    WorkingDirectory = folder,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                };
                process = Process.Start(start);
                // http.server writes one line per request to stderr, so the request log is read
                // from the error stream. The handler runs on another thread than Log, hence the
                // lock.
                process.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
                process.BeginErrorReadLine();
                // Waits until the port accepts connections: 50 ms between tries. Once i reaches
                // 100 the filter no longer catches, and the SocketException leaves the
                // constructor.
                for (int i = 0; ; i++)
                    try { using (new TcpClient("127.0.0.1", new Uri(Url).Port)) break; }
                    catch (SocketException) when (i < 100) { Thread.Sleep(50); }
            }

            /// <summary>The requests the server answered, one a line.</summary>
            public string Log { get { lock (log) return log.ToString(); } }

            public void Dispose()
            {
                // Waiting for the exit means the port is no longer served when the next test
                // starts.
                process.Kill();
                process.WaitForExit();
                process.Dispose();
            }
        }

        /// <summary>A port nothing listens on (once the listener that found it is stopped).</summary>
        static int FreePort()
        {
            // Port 0 makes the system choose an unused port. Stop releases it so the caller can
            // bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static string ServerFiles { get { return Path.Combine(AppContext.BaseDirectory, "server"); } }

        /// <summary>Home's Blocks entry: sections done of all, levels done of all.</summary>
        static string BlocksProgress(string screen)
        {
            // The lazy [\s\S]*? crosses lines and takes the first badge and progress after the
            // BLOCKS button. With no match both groups are empty and the result is a single space.
            Match m = Regex.Match(screen, @"BLOCKS \[button\][\s\S]*?txtBadge ""(\S+)""\s+txtLevelProgress ""(\S+)""");
            return m.Groups[1].Value + " " + m.Groups[2].Value;
        }

        [Fact]
        public void TheUpdateDownloadsTheNewSectionAndTakesTheServerSettings()
        {
            using (var server = new StandInServer(ServerFiles))
            using (var s = new HostSession(HostProcess.NewFolder(), server: server.Url))
            {
                // The 6 s wait gives the start time to finish the update before the screen is
                // read.
                string screen = s.Do("wait 6", "screen");
                Assert.Contains("[analytics] LoadingSucceed State=Success", screen);
                Assert.Contains("GET /sections/blocks_3.txt", server.Log);
                // the newer config's third Blocks section (5 more levels); a new player gets the server's initial coins
                Assert.Equal("0/3 0/15", BlocksProgress(screen));
                Assert.Contains("txtCoin \"350\"", screen);
            }
        }

        [Fact]
        public void TheNextStartUsesTheCachedConfigSectionsAndSettingsWithoutTheServer()
        {
            const string Sections = "tap HawkMain/CanvasRoot/SectionSelectView/group/";
            string folder = HostProcess.NewFolder();
            using (var server = new StandInServer(ServerFiles))
            using (var s = new HostSession(folder, server: server.Url))
                s.Do("wait 6");

            // No server runs from here on, so the sections, levels and prices below can only come
            // from the cache.
            using (HostSession s = BlocksTests.PastTheGuide(folder))
            {
                string screen = s.Do("tap HawkMain/CanvasRoot/GameView/btnHome", "wait 2", "tap " + Home + "group/BLOCKS", "wait 2", "screen");
                Assert.Contains("name \"Regular 2\"", screen);
                // The first tap on section 3 opens the unlock view; after unlocking, the second
                // tap enters the section.
                screen = s.Do(Sections + "3", "wait 1", "tap HawkMain/CanvasRoot/UnLockSectionView/unlockObject", "wait 2", Sections + "3", "wait 2", "screen");
                Assert.Contains("txtLevel \"Regular 2 - 1\"", screen);
                // the downloaded section's levels have five pieces; the hint costs the server's price
                Assert.Contains("Piece5 <BlocksPieceController>", screen);
                Assert.Contains("txtHintCoint \"20\"", screen);
            }
        }

        [Fact]
        public void WithoutTheServerOrWhenADownloadFailsTheStartGoesOnFromTheBuiltInData()
        {
            // nothing listens at the first address; the second server lacks the new section's file
            string lacking = HostProcess.NewFolder();
            // This folder holds only the config and the settings, so the request for the new
            // section gets a 404.
            string api = Path.Combine("api", "puzzlebox");
            Directory.CreateDirectory(Path.Combine(lacking, api));
            foreach (string file in new[] { "gameconfig", "settings_v3" })
                File.Copy(Path.Combine(ServerFiles, api, file), Path.Combine(lacking, api, file));
            using (var server = new StandInServer(lacking))
            {
                // The first URL uses a port released by FreePort, so nothing answers there. The
                // second answers everything but the section file.
                foreach (string url in new[] { "http://127.0.0.1:" + FreePort(), server.Url })
                    using (var s = new HostSession(HostProcess.NewFolder(), server: url))
                    {
                        string screen = s.Do("wait 6", "screen");
                        Assert.Contains("[analytics] LoadingSucceed State=Failed Reason=Server Error", screen);
                        Assert.Equal("0/2 0/10", BlocksProgress(screen));
                        Assert.Contains("txtCoin \"250\"", screen);
                    }
                // the download is tried maxErrorDownloads (3) times before the update gives up
                Assert.Equal(3, Regex.Matches(server.Log, "GET /sections/blocks_3.txt").Count);
            }
        }
    }
}
