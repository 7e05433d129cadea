// The engine stand-in's core, not a Unity API: the deterministic frame loop (fixed 1/60 s frames), lifecycle messages,
// coroutines, Invoke timers, destruction, Instantiate's hierarchy copy and the scene registry. The host and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        public const float FrameTime = 1f / 60f;

        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<TimerEntry> timers = new List<TimerEntry>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Action> frameUpdaters = new List<Action>();
        static readonly List<Action> later = new List<Action>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

        /// <summary>Scene builders by scene name: the host's scene table.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        class TimerEntry
        {
            public MonoBehaviour owner;
            public string method;
            public Action action;
            public float due, repeat;
            public bool dead;
        }

        /// <summary>Destroys every object and clears all state: a fresh engine, as at program start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in roots.ToArray()) DestroyNow(go);
            roots.Clear(); behaviours.Clear(); coroutines.Clear(); timers.Clear(); destroyQueue.Clear(); frameUpdaters.Clear(); later.Clear();
            Time.Reset();
            SceneManager.Reset();
            Input.Reset();
            Resources.Reset();
        }

        /// <summary>Advances the given number of frames.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>Advances frames for the given number of seconds of frame time.</summary>
        public static void Run(float seconds)
        {
            Step(Math.Max(1, (int)Math.Round(seconds / FrameTime)));
        }

        static void Frame()
        {
            Time.Advance();
            Input.BeginFrame();
            SceneManager.ProcessPending();
            Action[] due = later.ToArray();
            later.Clear();
            foreach (Action a in due) Safe(a);
            foreach (Action u in frameUpdaters.ToArray()) Safe(u);

            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                object r = CallMessage(mb, "Start", null);
                if (r is IEnumerator) StartCoroutine(mb, (IEnumerator)r);
            }
            // FixedUpdate runs exactly once each frame, just before Update; Unity calls it as
            // often as its fixed timestep fits into the elapsed time, which can be zero or several
            // times in one frame.
            foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.started && mb.isActiveAndEnabled) CallMessage(mb, "FixedUpdate", null);
            foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.started && mb.isActiveAndEnabled) CallMessage(mb, "Update", null);
            RunCoroutines(false);
            RunTimers();
            foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.started && mb.isActiveAndEnabled) CallMessage(mb, "LateUpdate", null);
            RunCoroutines(true);
            ProcessDestroyQueue();
            Input.EndFrame();
        }

        /// <summary>Runs an action once a frame, before the scripts' Update (tweens, timers, gestures).</summary>
        public static void AddFrameUpdater(Action a) { frameUpdaters.Add(a); }
        public static void RemoveFrameUpdater(Action a) { frameUpdaters.Remove(a); }

        /// <summary>Runs an action once, at the start of the next frame (async operations finishing).</summary>
        public static void Later(Action a) { later.Add(a); }

        static void Safe(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---------- objects ----------

        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }
        internal static int RootIndex(GameObject go) { return roots.IndexOf(go); }
        internal static void SetRootIndex(GameObject go, int i)
        {
            roots.Remove(go);
            roots.Insert(Math.Max(0, Math.Min(i, roots.Count)), go);
        }

        /// <summary>The live root objects of every loaded scene, DontDestroyOnLoad ones included.</summary>
        public static IEnumerable<GameObject> Roots() { return roots.Where(r => !r.destroyed).ToArray(); }

        internal static IEnumerable<GameObject> AllLiveObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject r in Roots()) Walk(r.transform, list);
            return list;
        }
        static void Walk(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (Transform c in t.children.ToArray()) Walk(c, list);
        }

        static IEnumerable<MonoBehaviour> BehavioursUnder(GameObject go)
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject g in Subtree(go)) list.AddRange(g.components.OfType<MonoBehaviour>());
            return list;
        }
        static List<GameObject> Subtree(GameObject go)
        {
            var list = new List<GameObject>();
            Walk(go.transform, list);
            return list;
        }

        static bool loading;
        static readonly List<MonoBehaviour> pendingFill = new List<MonoBehaviour>();

        /// <summary>Builds a scene's objects as Unity loads a scene: all objects and values first, then Awake and OnEnable.</summary>
        internal static void BuildScene(Action build, int sceneHandle)
        {
            loading = true;
            try { build(); }
            finally { loading = false; }
            foreach (MonoBehaviour mb in pendingFill.ToArray()) if (!mb.destroyed) Placeholders.FillFields(mb);
            pendingFill.Clear();
            foreach (GameObject root in Roots().Where(r => r.sceneId == sceneHandle).ToArray()) Wake(root, true);
        }

        // Awake (once) and OnEnable for the active behaviours of a subtree that has just come alive
        static void Wake(GameObject top, bool newOnly)
        {
            foreach (GameObject g in Subtree(top))
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (!g.activeInHierarchy || mb.destroyed || (newOnly && mb.awoken)) continue;
                    Awake(mb);
                    if (mb.enabled && !mb.destroyed && g.activeInHierarchy) CallMessage(mb, "OnEnable", null);
                }
        }

        /// <summary>Builds a prefab asset: its content first, then the placeholders' fill (assets have no lifecycle).</summary>
        internal static void BuildPrefab(Action build)
        {
            bool outer = loading;
            loading = true;
            try { build(); }
            finally { loading = outer; }
            if (outer) return;
            foreach (MonoBehaviour mb in pendingFill.ToArray()) if (!mb.destroyed) Placeholders.FillFields(mb);
            pendingFill.Clear();
        }

        internal static void FillPlaceholder(MonoBehaviour mb)
        {
            if (loading) pendingFill.Add(mb);
            else Placeholders.FillFields(mb);
        }

        internal static void ComponentAdded(Component c)
        {
            (c as Canvas)?.Layout();
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || loading || !c.gameObject.activeInHierarchy) return;
            Awake(mb);
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) CallMessage(mb, "OnEnable", null);
        }

        static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            behaviours.Add(mb);
            CallMessage(mb, "Awake", null);
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            if (loading) return;
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) Wake(go, false);
            else
            {
                foreach (MonoBehaviour mb in BehavioursUnder(go))
                {
                    if (!mb.awoken || mb.destroyed) continue;
                    if (!IsActiveUnder(mb.gameObject, go)) continue;
                    StopAllCoroutines(mb);
                    if (mb.enabled) CallMessage(mb, "OnDisable", null);
                }
            }
        }
        // active counting only the objects below 'top' (top itself has just turned inactive)
        static bool IsActiveUnder(GameObject g, GameObject top)
        {
            for (Transform t = g.transform; t != null && t.gameObject != top; t = t.parentTr) if (!t.gameObject.active) return false;
            return true;
        }

        internal static void EnabledChanged(Behaviour b, bool was)
        {
            if (loading) return;
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || !b.gameObject.activeInHierarchy) return;
            if (b.isActiveAndEnabled && !was) { Awake(mb); CallMessage(mb, "OnEnable", null); }
            else if (!b.isActiveAndEnabled && was) CallMessage(mb, "OnDisable", null);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        static void ProcessDestroyQueue()
        {
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (!o.destroyed) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                List<GameObject> all = Subtree(go);
                foreach (GameObject g in all)
                    foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
                        if (mb.isActiveAndEnabled && mb.awoken) CallMessage(mb, "OnDisable", null);
                foreach (GameObject g in all)
                    foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
                        if (mb.awoken && !mb.destroyed) CallMessage(mb, "OnDestroy", null);
                if (go.transform.parentTr != null) go.transform.parentTr.children.Remove(go.transform);
                else roots.Remove(go);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components) Forget(c);
                    g.destroyed = true;
                }
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                // Destroying a Transform is silently ignored here; Unity refuses it and logs an
                // error.
                if (comp is Transform) return;
                MonoBehaviour mb = comp as MonoBehaviour;
                if (mb != null && mb.awoken)
                {
                    if (mb.isActiveAndEnabled) CallMessage(mb, "OnDisable", null);
                    CallMessage(mb, "OnDestroy", null);
                }
                comp.gameObject.components.Remove(comp);
                Forget(comp);
                return;
            }
            if (obj is ScriptableObject) CallMessage(obj, "OnDestroy", null);
            obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            behaviours.Remove(mb);
            StopAllCoroutines(mb);
            foreach (TimerEntry t in timers) if (t.owner == mb) t.dead = true;
        }

        // ---------- messages ----------

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "::" + name;
            MethodInfo m;
            if (methodCache.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && x.GetParameters().Length <= 1)
                     .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            methodCache[key] = m;
            return m;
        }

        /// <summary>Calls a message method (Awake, Update, OnClick...) if the object has one; exceptions are logged, as Unity does.</summary>
        public static object CallMessage(object target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        // ---------- coroutines ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, object routine)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner != owner) continue;
                // A string stops each of the owner's coroutines whose iterator type name contains
                // that name in angle brackets, however the coroutine was started; Unity's
                // StopCoroutine(string) stops only coroutines that were started by name.
                if (routine == co || routine == co.root || (routine is string && co.root.GetType().Name.Contains("<" + routine + ">")))
                    co.done = true;
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines) if (co.owner == owner) co.done = true;
            coroutines.RemoveAll(c => c.done);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (co.Ready(endOfFrame)) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void Advance(Coroutine co)
        {
            co.wait = null;
            co.waitKind = 0;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    break;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator) { co.stack.Push((IEnumerator)cur); continue; }
                co.SetWait(cur);
                break;
            }
        }

        // ---------- Invoke and timers ----------

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            timers.Add(new TimerEntry { owner = owner, method = method, due = Time.time + Math.Max(0f, delay), repeat = repeat });
        }

        internal static void AddTimer(MonoBehaviour owner, float delay, Action action)
        {
            timers.Add(new TimerEntry { owner = owner, action = action, due = Time.time + delay, repeat = -1f });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (TimerEntry t in timers) if (t.owner == owner && t.method != null && (method == null || t.method == method)) t.dead = true;
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return timers.Any(t => !t.dead && t.owner == owner && t.method != null && (method == null || t.method == method));
        }

        static void RunTimers()
        {
            foreach (TimerEntry t in timers.ToArray())
            {
                if (t.dead || Time.time + 1e-6f < t.due) continue;
                if (t.owner != null && t.owner.destroyed) { t.dead = true; continue; }
                if (t.repeat > 0f) t.due += t.repeat; else t.dead = true;
                if (t.action != null) Safe(t.action);
                else CallMessage(t.owner, t.method, null);
            }
            timers.RemoveAll(t => t.dead);
        }

        // ---------- Instantiate ----------

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                Object copy = original.CloneRaw();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(srcGo.transform, map);
            clone.name = srcGo.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> kv in map.ToArray())
                if (kv.Key is Component) CopyComponent((Component)kv.Key, (Component)kv.Value, map);

            Transform tr = clone.transform;
            if (parent != null) tr.SetParent(parent, worldPositionStays);
            if (position.HasValue) tr.position = position.Value;
            if (rotation.HasValue) tr.rotation = rotation.Value;

            if (clone.activeInHierarchy && !loading) Wake(clone, true);
            return original is Component ? map[original] : clone;
        }

        static GameObject CloneTree(Transform src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.gameObject.name);
            go.active = src.gameObject.active;
            go.tag = src.gameObject.tag;
            go.layer = src.gameObject.layer;
            go.placeholder = src.gameObject.placeholder;
            map[src.gameObject] = go;
            map[src] = go.transform;
            foreach (Component c in src.gameObject.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.go = go;
                nc.destroyed = false;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.children)
            {
                GameObject cg = CloneTree(child, map);
                RemoveRoot(cg);
                cg.transform.parentTr = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }

        static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
        {
            Type stop = typeof(Component);
            if (src is Transform)
            {
                var s = (Transform)src; var d = (Transform)dst;
                d.localPos = s.localPos; d.localRot = s.localRot; d.localScl = s.localScl;
                stop = typeof(Transform);
            }
            if (src is Behaviour) ((Behaviour)dst).isEnabled = ((Behaviour)src).isEnabled;
            // the engine's own fields are copied whole; a script's fields by Unity's serialization rules
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != stop; t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (engine || Serialization.IsSerialized(f))
                        f.SetValue(dst, Serialization.CopyValue(f.GetValue(src), f.FieldType, map, 0));
            }
        }
    }
}
