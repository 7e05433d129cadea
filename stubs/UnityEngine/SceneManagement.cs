// Stand-in for UnityEngine.SceneManagement: scenes are built by the host's scene table (Engine.Scenes) instead of scene files.
// A load destroys the old scene's objects, keeps DontDestroyOnLoad ones, builds the new scene and raises the scene events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public partial struct Scene
    {
        readonly int h;
        internal Scene(int handle) { h = handle; }
        public int handle { get { return h; } }
        public string name { get { return SceneManager.NameOf(handle); } }
        public int buildIndex { get { return SceneManager.BuildIndexOf(name); } }
        public bool isLoaded { get { return handle != 0 && SceneManager.IsLoaded(handle); } }
        public bool IsValid() { return handle != 0; }
        public GameObject[] GetRootGameObjects() { int id = h; return Engine.Roots().Where(r => r.sceneId == id).ToArray(); }
        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object o) { return o is Scene && ((Scene)o).handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static partial class SceneManager
    {
        internal const int DontDestroyScene = -1;
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        static int nextHandle = 1;
        static int active = 1;
        static readonly List<Action> pending = new List<Action>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static int ActiveSceneId { get { return active; } }
        internal static string NameOf(int h) { string n; return h == DontDestroyScene ? "DontDestroyOnLoad" : names.TryGetValue(h, out n) ? n : ""; }
        internal static bool IsLoaded(int h) { return h == DontDestroyScene || names.ContainsKey(h); }
        internal static int BuildIndexOf(string name) { return Engine.Scenes.Keys.ToList().IndexOf(name); }

        internal static void Reset()
        {
            names.Clear();
            pending.Clear();
            nextHandle = 1;
            active = nextHandle++;
            names[active] = "";
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }

        static SceneManager() { Reset(); }

        internal static void ProcessPending()
        {
            Action[] todo = pending.ToArray();
            pending.Clear();
            foreach (Action a in todo) a();
        }

        public static int sceneCount { get { return names.Count; } }
        public static int sceneCountInBuildSettings { get { return Engine.Scenes.Count; } }
        public static Scene GetActiveScene() { return new Scene(active); }
        public static Scene GetSceneByName(string name) { return new Scene(names.FirstOrDefault(kv => kv.Value == name).Key); }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Scene old = GetActiveScene();
            active = scene.handle;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        /// <summary>Stand-in only: loads a scene of the scene table now (the host's start and --scene).</summary>
        public static void LoadSceneNow(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Action build;
            if (!Engine.Scenes.TryGetValue(sceneName, out build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Scene old = GetActiveScene();
            if (mode == LoadSceneMode.Single)
            {
                foreach (int h in names.Keys.ToArray())
                {
                    var scene = new Scene(h);
                    foreach (GameObject go in scene.GetRootGameObjects()) Object.DestroyImmediate(go);
                    names.Remove(h);
                    sceneUnloaded?.Invoke(scene);
                }
            }
            int handle = nextHandle++;
            names[handle] = sceneName;
            int previous = active;
            active = handle;
            Engine.BuildScene(build, handle);
            if (mode == LoadSceneMode.Additive) active = names.ContainsKey(previous) ? previous : handle;
            Time.SceneLoaded();
            var loadedScene = new Scene(handle);
            sceneLoaded?.Invoke(loadedScene, mode);
            if (mode == LoadSceneMode.Single) activeSceneChanged?.Invoke(old, loadedScene);
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        /// <summary>
        /// An index outside the scene table throws from ElementAt right at this call in this stub,
        /// whereas Unity logs an error and loads nothing.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) { LoadScene(Engine.Scenes.Keys.ElementAt(sceneBuildIndex)); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { pending.Add(() => LoadSceneNow(sceneName, mode)); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(Engine.Scenes.Keys.ElementAt(sceneBuildIndex)); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Action step = null;
            step = () =>
            {
                // Progress jumps straight to 0.9 on the first deferred step and is held there
                // while allowSceneActivation is false; Unity raises it gradually while the scene
                // loads.
                op.prog = 0.9f;
                if (!op.allowSceneActivation) { Engine.Later(step); return; }
                LoadSceneNow(sceneName, mode);
                op.Finish();
            };
            Engine.Later(step);
            return op;
        }
    }
}
