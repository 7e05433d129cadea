// Stand-in for PathologicalGames PoolManager's SpawnPool and SpawnPoolsDict (PoolManager and InstanceHandler themselves
// are the plugin's sources kept in src). A SpawnPool reuses instances: Spawn takes the instance of the prefab despawned
// longest ago, the first of its despawned list as the plugin's PrefabPool does (or instantiates one), Despawn
// deactivates it and keeps it for the next Spawn.
//
// What a scene must hold: a GameObject with a SpawnPool component for each pool the code names (PoolManager.Pools["Pipes"]
// and ["UI"]): its poolName set to that name (or the object named so), and every prefab the code spawns by name added to
// its prefabs list (for "Pipes" the empty pipe cell prefab and "GuideHand", for "UI" "UILineRender", which carries a
// UILineRenderer and a UILineConnector). The pool registers itself in PoolManager.Pools when it awakes, and a lookup of a
// pool not registered yet finds it in the live scene. Instances are made with Object.Instantiate (InstanceHandler's
// delegates, in the game's code, are out of this assembly's sight).
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        public List<Transform> prefabs = new List<Transform>();

        readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
        readonly Dictionary<Transform, Queue<Transform>> despawned = new Dictionary<Transform, Queue<Transform>>();

        internal string PoolName { get { return string.IsNullOrEmpty(poolName) ? gameObject.name : poolName; } }

        void Awake()
        {
            SpawnPoolsDict.Register(this);
        }

        void OnDestroy()
        {
            SpawnPoolsDict.Unregister(this);
        }

        /// <summary>An instance of the named prefab under the pool's own transform.</summary>
        public Transform Spawn(string prefabName)
        {
            return Spawn(prefabName, null);
        }

        /// <summary>An active instance of the named prefab under the given parent, placed as the prefab is placed locally.</summary>
        public Transform Spawn(string prefabName, Transform parent)
        {
            Transform prefab = prefabs.Find(p => p != null && p.name == prefabName);
            if (prefab == null)
            {
                Debug.LogError(string.Format("SpawnPool {0}: no prefab named '{1}' in this pool", PoolName, prefabName));
                return null;
            }
            if (parent == null) parent = transform;
            Transform inst = null;
            Queue<Transform> queue;
            if (despawned.TryGetValue(prefab, out queue))
                while (inst == null && queue.Count > 0) inst = queue.Dequeue();
            if (inst == null)
            {
                inst = Instantiate(prefab, parent, false);
                prefabOf[inst] = prefab;
            }
            else
            {
                inst.SetParent(parent, false);
                inst.localPosition = prefab.localPosition;
                inst.localRotation = prefab.localRotation;
                inst.localScale = prefab.localScale;
            }
            inst.gameObject.SetActive(true);
            return inst;
        }

        /// <summary>Deactivates an instance of this pool and keeps it, under the given parent, for the next Spawn.</summary>
        public void Despawn(Transform instance, Transform parent)
        {
            Transform prefab;
            if (instance == null || !prefabOf.TryGetValue(instance, out prefab))
            {
                Debug.LogError(string.Format("SpawnPool {0}: {1} was not spawned by this pool", PoolName, instance != null ? instance.name : "null"));
                return;
            }
            Queue<Transform> queue;
            if (!despawned.TryGetValue(prefab, out queue)) despawned[prefab] = queue = new Queue<Transform>();
            if (queue.Contains(instance)) return;
            instance.gameObject.SetActive(false);
            instance.SetParent(parent != null ? parent : transform, false);
            queue.Enqueue(instance);
        }
    }

    /// <summary>The pools by name (PoolManager.Pools). The pools register themselves here: PoolManager is in the game's code,
    /// which this assembly can't see.</summary>
    public class SpawnPoolsDict
    {
        static readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string key]
        {
            get
            {
                SpawnPool pool;
                if (pools.TryGetValue(key, out pool) && pool != null) return pool;
                foreach (SpawnPool p in Object.FindObjectsOfType<SpawnPool>())
                    if (p.PoolName == key)
                    {
                        pools[key] = p;
                        return p;
                    }
                throw new KeyNotFoundException("A SpawnPool named '" + key + "' is not in the scene");
            }
        }

        internal static void Register(SpawnPool pool)
        {
            pools[pool.PoolName] = pool;
        }

        internal static void Unregister(SpawnPool pool)
        {
            SpawnPool current;
            if (pools.TryGetValue(pool.PoolName, out current) && ReferenceEquals(current, pool)) pools.Remove(pool.PoolName);
        }
    }
}
