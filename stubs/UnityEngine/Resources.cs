// Stand-in for UnityEngine.Resources and the asset types: TextAsset from Resources/<path>.<ext>, ScriptableObject from
// Resources/<path>.json, blank placeholders for art (Sprite, Texture, AudioClip, Font, Material), placeholder prefabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public partial class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public byte[] bytes { get { return data; } }
        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public override string ToString() { return text; }
    }

    public partial class ResourceRequest : AsyncOperation
    {
        internal Object result;
        public Object asset { get { return result; } }
    }

    public static partial class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>Stand-in only: the folder of data assets, Resources/ beside the program.</summary>
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void Reset() { loaded.Clear(); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            Object o;
            if (loaded.TryGetValue(key, out o) && o) return o;
            o = LoadNew(path, type);
            if (o != null) loaded[key] = o;
            return o;
        }

        static string FindFile(string path, string ext)
        {
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            string file = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, file + ".*")
                .Where(f => Path.GetFileNameWithoutExtension(f) == file && (ext == null || f.EndsWith(ext)))
                .OrderBy(f => f).FirstOrDefault();
        }

        static Object LoadNew(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject))
            {
                string f = FindFile(path, ".json");
                if (f == null) return null;
                // as Unity loads an asset: its serialized values first, then Awake and OnEnable
                var so = (ScriptableObject)Activator.CreateInstance(type, true);
                so.name = name;
                JsonUtility.FromJsonOverwrite(File.ReadAllText(f), so);
                Engine.CallMessage(so, "Awake", null);
                Engine.CallMessage(so, "OnEnable", null);
                return so;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string f = FindFile(path, null);
                if (f != null) return new TextAsset(File.ReadAllBytes(f)) { name = name };
                if (type == typeof(TextAsset)) return null;
            }
            // Sprites, textures and other art types never give null here, even with no file: a
            // blank is made, and other types fall to a placeholder prefab. Unity returns null when
            // no asset is at the path.
            if (type == typeof(Sprite)) return Sprite.Blank(name);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(100, 100) { name = name };
            if (typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject) && type != typeof(Object))
            {
                Object art = (Object)Activator.CreateInstance(type, true);
                art.name = name;
                return art;
            }
            GameObject prefab = Placeholders.Prefab(path);
            if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
            return prefab;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var req = new ResourceRequest();
            // The asset is loaded before the request is returned, and only completion is handed to
            // Engine.Later; Unity loads in the background.
            req.result = Load(path, type);
            Engine.Later(req.Finish);
            return req;
        }

        public static T GetBuiltinResource<T>(string path) where T : Object { return Load<T>(path); }
        public static AsyncOperation UnloadUnusedAssets()
        {
            // Frees nothing and leaves the loaded cache in place.
            var op = new AsyncOperation();
            Engine.Later(op.Finish);
            return op;
        }
    }
}
