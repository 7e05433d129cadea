using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>A program run as a user starts it: its own data and working folders, the scene from the host's table
    /// (no scene: only the fresh folders and engine, for the rules the jobs rest on).</summary>
    public sealed class HostRun : IDisposable
    {
        public readonly string Folder;
        public readonly Shell Shell;
        readonly string oldCwd = Directory.GetCurrentDirectory();

        public HostRun(string scene)
        {
            Folder = Path.Combine(Path.GetTempPath(), "hawk-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            // Changed for the whole process; Dispose sets the old one back.
            Directory.SetCurrentDirectory(Folder);
            Application.SetPersistentDataPath(Path.Combine(Folder, "data"));
            // Clears errors logged by earlier tests, so that only this run's errors count.
            Debug.Errors.Clear();
            if (scene == null)
            {
                // With no scene, Shell stays null, so Do and Find cannot be used.
                UnityEngine.StandIn.Engine.Reset();
                return;
            }
            Shell = Shell.Start(scene);
            Assert.NotNull(Shell);
        }

        public void Do(string command)
        {
            string output = Shell.Execute(command);
            // Execute returns an empty string on success; any other text fails the test with the
            // command.
            Assert.True(output == "", command + ": " + output);
        }

        public GameObject Find(string path)
        {
            GameObject go = Shell.Find(path);
            Assert.True(go != null, "no active object at " + path);
            return go;
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(oldCwd);
            // A file still held open can block the delete. The folder is then left behind rather
            // than failing the test.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
