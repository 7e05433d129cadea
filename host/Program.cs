/*
 * Starts the scene named by --scene, or GameLauncher by default, then passes each standard-input
 * line to the shell and prints its non-empty replies until input ends or the shell returns null.
 */
using System;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Host
{
    public static class Program
    {
        public const string LaunchScene = "GameLauncher";

        public static int Main(string[] args)
        {
            string scene = LaunchScene;
            // A trailing --scene with no name is ignored; if several are given, the last one wins.
            for (int i = 0; i < args.Length; i++)
                if (args[i] == "--scene" && i + 1 < args.Length) scene = args[++i];

            var shell = Shell.Start(scene);
            if (shell == null) return 1;
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string output = shell.Execute(line);
                if (output == null) break;
                if (output.Length > 0) Console.WriteLine(output);
            }
            return 0;
        }
    }
}
