// Stand-in for UnityEngine's runtime services: Time (frame time of the stand-in's loop), Debug (to standard error),
// Application (persistentDataPath from the HAWK_DATA_PATH setting; OpenURL prints the page or mail it was given), Screen (1080x1920)
// and PlayerPrefs (kept in a file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static partial class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get { return Engine.FrameTime * timeScale; } }
        public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
        /// <summary>
        /// No smoothing here: it equals deltaTime, while Unity averages recent frame times.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = Engine.FrameTime;
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        static float levelLoadTime;

        internal static void Advance()
        {
            frameCount++;
            time += deltaTime;
            unscaledTime += Engine.FrameTime;
        }
        internal static void SceneLoaded() { levelLoadTime = time; }
        internal static void Reset() { time = 0; unscaledTime = 0; frameCount = 0; timeScale = 1f; levelLoadTime = 0; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static partial class Debug
    {
        /// <summary>Stand-in only: every error and exception logged since the start, for the tests.</summary>
        public static readonly List<string> Errors = new List<string>();
        /// <summary>Stand-in only: the last lines logged, for the log viewer.</summary>
        public static readonly List<string> Recent = new List<string>();
        /// <summary>
        /// Always true here, whatever the build; Unity reports whether the player is a development
        /// build.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        static void Write(string kind, object message)
        {
            string line = kind + message;
            Recent.Add(line);
            if (Recent.Count > 100) Recent.RemoveAt(0);
            Console.Error.WriteLine(line);
        }
        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("warning: ", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("warning: ", string.Format(format, args)); }
        public static void LogError(object message) { Errors.Add(Convert.ToString(message)); Write("error: ", message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception e) { Errors.Add(e.ToString()); Write("exception: ", e); }
        public static void LogException(Exception e, Object context) { LogException(e); }
        /// <summary>
        /// A failed assertion is logged as an error and added to Errors here; Unity logs it with
        /// LogType.Assert.
        /// </summary>
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError(message); }
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float d) { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
        French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish,
        Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
        ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }

    public static partial class Application
    {
        static string persistentPath;

        /// <summary>From the HAWK_DATA_PATH environment variable, else ~/.hawk-puzzle-box.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (persistentPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("HAWK_DATA_PATH");
                    persistentPath = string.IsNullOrEmpty(env)
                        ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".hawk-puzzle-box")
                        : Path.GetFullPath(env);
                    Directory.CreateDirectory(persistentPath);
                }
                return persistentPath;
            }
        }
        /// <summary>Stand-in only: points persistentDataPath at another folder (each test uses its own).</summary>
        public static void SetPersistentDataPath(string path)
        {
            persistentPath = Path.GetFullPath(path);
            Directory.CreateDirectory(persistentPath);
            PlayerPrefs.Reload();
        }
        public static string version { get { return "1.4.0"; } }
        public static string productName { get { return "PuzzleBox"; } }
        public static string identifier { get { return "com.example.puzzlebox.puzzles"; } }
        /// <summary>The program's folder: the editor-only paths of the code point into it.</summary>
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "cache"); } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        /// <summary>
        /// From here to internetReachability the answers are fixed: an Android phone, English, a
        /// local network and a non-editor run, whatever machine this runs on. Unity reports the
        /// real device.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isPlaying { get { return true; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate { get; set; } = 60;
        public static bool runInBackground { get; set; }
        /// <summary>A web or store page opens in the browser; a mailto link opens the mail app with its address, subject and body.</summary>
        public static void OpenURL(string url)
        {
            // Nothing is opened: the address is printed to standard output. A mailto link is split
            // into its address and query fields, each unescaped, with line breaks written as a
            // backslash and n.
            if (!url.StartsWith("mailto:")) { Console.WriteLine("[open url] " + url); return; }
            string[] parts = url.Substring(7).Split('?');
            string line = "[mail] to: " + Uri.UnescapeDataString(parts[0]);
            foreach (string field in parts.Length > 1 ? parts[1].Split('&') : new string[0])
                line += " | " + field.Substring(0, field.IndexOf('=')) + ": " + Uri.UnescapeDataString(field.Substring(field.IndexOf('=') + 1)).Replace("\n", "\\n");
            Console.WriteLine(line);
        }
        /// <summary>
        /// Prints a line and returns, so the program keeps running; in Unity, Quit ends the player.
        /// </summary>
        public static void Quit() { Console.WriteLine("[quit]"); }
    }

    public static partial class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static float dpi { get { return 440f; } }
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
        public static int sleepTimeout { get; set; }
        public static bool multiTouchEnabled { get; set; }
    }

    public static partial class SystemInfo
    {
        /// <summary>A device id made once and kept in the data folder.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string f = Path.Combine(Application.persistentDataPath, "device-id");
                if (!File.Exists(f)) File.WriteAllText(f, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(f).Trim();
            }
        }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static string deviceModel { get { return "Hawk stand-in device"; } }
    }

    public partial struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "ForwardUI", "OutUI", "DialogUI" };
        public int value;
        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] : ""; }
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
    }

    public static partial class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static partial class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        var raw = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath));
                        foreach (var kv in raw) values[kv.Key] = kv.Value is long ? (object)(int)(long)kv.Value : kv.Value is double ? (object)(float)(double)kv.Value : kv.Value;
                    }
                }
                return values;
            }
        }
        internal static void Reload() { values = null; }
        /// <summary>
        /// Every set rewrites the whole file at once, where Unity keeps changes in memory until
        /// Save or a normal quit.
        /// </summary>
        static void Set(string key, object v) { Values[key] = v; Save(); }
        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented)); }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }
}
