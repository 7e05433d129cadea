// The engine stand-in's placeholders, not a Unity API: objects that stand for prefab and scene content that is not written.
// On a placeholder, Transform.Find creates missing children, GetComponent adds a missing concrete component, and a
// MonoBehaviour added to it gets its null serialized references filled.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static partial class Placeholders
    {
        static readonly Dictionary<string, Type> behaviourTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        static int fillDepth;

        /// <summary>A live placeholder object, under the parent if one is given.</summary>
        public static GameObject Create(string name, Transform parent = null)
        {
            var go = new GameObject(name) { placeholder = true };
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>A prefab asset (not in any scene; no lifecycle until instantiated).</summary>
        public static GameObject Asset(string name, bool placeholder = true)
        {
            return new GameObject(name, true) { placeholder = placeholder };
        }

        /// <summary>Prefab content by Resources path, from the host: what a placeholder prefab holds beyond its placeholders
        /// (children whose buttons the prefab wires to its script, serialized values).</summary>
        public static readonly Dictionary<string, Action<GameObject>> Prefabs = new Dictionary<string, Action<GameObject>>();

        internal static GameObject Prefab(string path)
        {
            GameObject go = null;
            Engine.BuildPrefab(() =>
            {
                string name = System.IO.Path.GetFileName(path);
                go = Asset(name);
                Type t = BehaviourType(name) ?? BehaviourType(name + "View");
                if (t != null) go.AddComponent(t);
                Action<GameObject> content;
                if (Prefabs.TryGetValue(path, out content)) content(go);
            });
            return go;
        }

        /// <summary>The MonoBehaviour class of that name in any loaded assembly, ignoring case.</summary>
        public static Type BehaviourType(string name)
        {
            Type t;
            if (behaviourTypes.TryGetValue(name, out t)) return t;
            t = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                .FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase) && typeof(MonoBehaviour).IsAssignableFrom(x) && !x.IsAbstract && !x.IsGenericTypeDefinition);
            // A miss caches null, so a name with no class is not searched again.
            return behaviourTypes[name] = t;
        }

        internal static bool CanCreate(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface && !typeof(Transform).IsAssignableFrom(type)
                && !type.IsGenericTypeDefinition;
        }

        internal static Transform CreatePath(Transform t, string path)
        {
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = t.FindNoCreate(part);
                if (next == null)
                {
                    GameObject go = t.gameObject.isAsset ? Asset(part) : Create(part);
                    go.placeholder = true;
                    go.transform.SetParent(t, false);
                    next = go.transform;
                }
                t = next;
            }
            return t;
        }

        static Transform FindByName(Transform t, string name)
        {
            foreach (Transform c in t.children)
            {
                if (string.Equals(c.gameObject.name, name, StringComparison.OrdinalIgnoreCase)) return c;
                Transform r = FindByName(c, name);
                if (r != null) return r;
            }
            return null;
        }

        /// <summary>
        /// "m_Title" gives "Title", and "__Icon" gives "Icon".
        /// </summary>
        static string Plain(string field) { return field.StartsWith("m_") ? field.Substring(2) : field.TrimStart('_'); }

        internal static void FillFields(MonoBehaviour mb)
        {
            // Caps nesting at five levels of FillFields.
            if (fillDepth > 4) return;
            fillDepth++;
            try
            {
                FieldInfo[] fields = Serialization.SerializedFields(mb.GetType());
                var used = new HashSet<Object>(fields.Select(f => f.GetValue(mb) as Object).Where(o => o != null));
                foreach (FieldInfo f in fields)
                {
                    Type t = f.FieldType;
                    if (!typeof(Object).IsAssignableFrom(t) || !Object.IsNull(f.GetValue(mb) as Object)) continue;
                    Object value = Find(mb, f, used);
                    if (value == null) continue;
                    used.Add(value);
                    f.SetValue(mb, value);
                }
                Serialization.FillDefaults(mb);
            }
            finally { fillDepth--; }
        }

        static Object Find(MonoBehaviour mb, FieldInfo f, HashSet<Object> used)
        {
            Type t = f.FieldType;
            Transform root = mb.transform.root;
            bool isGo = t == typeof(GameObject);
            if (!isGo && !typeof(Component).IsAssignableFrom(t))
            {
                if (typeof(ScriptableObject).IsAssignableFrom(t) || t == typeof(Object) || t.IsAbstract) return null;
                Object art = (Object)Activator.CreateInstance(t, true);
                art.name = f.Name;
                return art;
            }
            Transform named = root.gameObject.name.Equals(Plain(f.Name), StringComparison.OrdinalIgnoreCase) ? root : FindByName(root, Plain(f.Name));
            if (named != null)
            {
                if (isGo) return named.gameObject;
                Component c = named.gameObject.GetComponentNoCreate(t);
                if (c == null && CanCreate(t) && named.gameObject.placeholder) c = named.gameObject.AddComponent(t);
                if (c != null) return c;
            }
            if (!isGo && !typeof(Transform).IsAssignableFrom(t))
            {
                Component existing = root.gameObject.GetComponentsInChildren(t, true).FirstOrDefault(c => !used.Contains(c));
                if (existing != null) return existing;
            }
            if (!isGo && !CanCreate(t) && !typeof(Transform).IsAssignableFrom(t)) return null;
            // A GameObject field whose name contains "prefab" gets a new asset, not a child in the
            // scene.
            if (isGo && f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0) return Asset(Plain(f.Name));
            Transform child = CreatePath(mb.transform, Plain(f.Name));
            if (isGo) return child.gameObject;
            if (typeof(Transform).IsAssignableFrom(t)) return child;
            return child.gameObject.GetComponentNoCreate(t) ?? child.gameObject.AddComponent(t);
        }
    }
}
