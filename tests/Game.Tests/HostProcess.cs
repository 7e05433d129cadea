using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>The program started as a user starts it, in its own process: typed commands in, what it prints out.</summary>
    public static class HostProcess
    {
        /// <summary>
        /// One process for each call: it starts, runs the commands, and quits. Dispose fails the
        /// test on a non-zero exit.
        /// </summary>
        public static string Run(string dataFolder, params string[] commands)
        {
            using (var session = new HostSession(dataFolder))
                return session.Do(commands);
        }

        public static string NewFolder()
        {
            // The "N" format gives 32 hex digits with no dashes, so every run gets its own folder.
            string folder = Path.Combine(Path.GetTempPath(), "hawk-run-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>A new player's data folder: a first run that reaches Home and saves the player.</summary>
        public static string NewPlayer()
        {
            string folder = NewFolder();
            Run(folder, "wait 6");
            return folder;
        }

        /// <summary>Changes the saved values between two runs, as the program finds them after a restart.</summary>
        public static void EditPrefs(string folder, Action<JObject> edit)
        {
            string file = Path.Combine(folder, "PlayerPrefs.json");
            // The program must have run once in the folder; otherwise the file is missing and the
            // read throws.
            JObject prefs = JObject.Parse(File.ReadAllText(file));
            edit(prefs);
            File.WriteAllText(file, prefs.ToString());
        }

        /// <summary>Changes the saved game data (the player, unlocks, ...: JSON kept in one saved value) between two runs.</summary>
        public static void EditGameData(string folder, Action<JObject> edit)
        {
            EditPrefs(folder, prefs =>
            {
                // The game data is JSON text held inside a string value, so it is parsed a second
                // time here.
                JObject data = JObject.Parse((string)prefs["PUZZLEBOX_GAMEDATA"]);
                edit(data);
                // Writes it back as compact JSON text into the same string value.
                prefs["PUZZLEBOX_GAMEDATA"] = data.ToString(Newtonsoft.Json.Formatting.None);
            });
        }
    }

    /// <summary>A running program that takes commands a few at a time, for a user who looks at the screen before the
    /// next move.</summary>
    public sealed class HostSession : IDisposable
    {
        // a command the program does not know: its answer marks the end of what the commands before it printed
        const string Mark = "end-of-commands";
        readonly Process process;
        readonly StringBuilder errors = new StringBuilder();

        /// <param name="server">the game server stand-in's address (the setting HAWK_SERVER), if any</param>
        public HostSession(string dataFolder, string scene = null, string server = null)
        {
            // Starts the host assembly through dotnet. The path is quoted so that spaces in it
            // survive.
            var start = new ProcessStartInfo("dotnet", "\"" + typeof(Host.Program).Assembly.Location + "\"" + (scene == null ? "" : " --scene " + scene))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = dataFolder,
            };
            start.Environment["HAWK_DATA_PATH"] = dataFolder;
            // Drops any HAWK_SERVER taken over from the test runner's environment, so the program
            // sees one only when it is given.
            start.Environment.Remove("HAWK_SERVER");
            if (server != null) start.Environment["HAWK_SERVER"] = server;
            process = Process.Start(start);
            // stderr is read asynchronously so that a full pipe cannot block the program. The
            // handler runs on another thread, hence the lock.
            process.ErrorDataReceived += (s, e) => { lock (errors) errors.AppendLine(e.Data); };
            process.BeginErrorReadLine();
        }

        public string Errors { get { lock (errors) return errors.ToString(); } }

        /// <summary>Runs the commands; returns what they printed.</summary>
        public string Do(params string[] commands)
        {
            foreach (string c in commands) process.StandardInput.WriteLine(c);
            // The commands run in order, so the answer to the unknown mark comes after everything
            // the commands before it printed.
            process.StandardInput.WriteLine(Mark);
            var output = new StringBuilder();
            string line;
            // A null line means stdout closed: the program ended before reaching the mark.
            while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("unknown command: " + Mark))
                output.AppendLine(line);
            Assert.True(line != null, "the program ended: " + Errors);
            return output.ToString();
        }

        public void Dispose()
        {
            process.StandardInput.WriteLine("quit");
            // Waits for up to two minutes (120000 ms) for the program to quit.
            Assert.True(process.WaitForExit(120000), "the program did not quit");
            Assert.True(process.ExitCode == 0, "exit " + process.ExitCode + ": " + Errors);
            process.Dispose();
        }
    }
}
