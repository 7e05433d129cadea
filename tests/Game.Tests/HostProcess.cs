using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Game.Tests
{
    /// <summary>The program started as a user starts it, in its own process: typed commands in, what it prints out.</summary>
    public static class HostProcess
    {
        public static string Run(string dataFolder, params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", "\"" + typeof(Host.Program).Assembly.Location + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = dataFolder,
            };
            start.Environment["HAWK_DATA_PATH"] = dataFolder;
            using (Process p = Process.Start(start))
            {
                var error = p.StandardError.ReadToEndAsync();
                foreach (string c in commands) p.StandardInput.WriteLine(c);
                p.StandardInput.WriteLine("quit");
                string output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(120000), "the program did not quit");
                Assert.True(p.ExitCode == 0, "exit " + p.ExitCode + ": " + error.Result);
                return output;
            }
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "hawk-run-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
