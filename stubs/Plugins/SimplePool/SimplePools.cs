// Stand-in for SimplePool (namespace SimplePool, class SimplePools): per-prefab pools of GameObjects. Spawn reactivates
// a despawned instance of the prefab at the given place (or instantiates one); Despawn deactivates an instance for reuse,
// and destroys an object that no pool spawned.
using System.Collections.Generic;
using UnityEngine;

namespace SimplePool
{
    public static class SimplePools
    {
        static readonly Dictionary<GameObject, Stack<GameObject>> free = new Dictionary<GameObject, Stack<GameObject>>();
        static readonly Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();

        public static GameObject Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
        {
            GameObject obj = null;
            Stack<GameObject> stack;
            if (free.TryGetValue(prefab, out stack))
                while (obj == null && stack.Count > 0) obj = stack.Pop();
            if (obj == null)
            {
                obj = Object.Instantiate(prefab, pos, rot);
                prefabOf[obj] = prefab;
                return obj;
            }
            obj.transform.position = pos;
            obj.transform.rotation = rot;
            obj.SetActive(true);
            return obj;
        }

        public static void Despawn(GameObject obj)
        {
            GameObject prefab;
            if (obj == null) return;
            if (!prefabOf.TryGetValue(obj, out prefab))
            {
                Debug.Log("Object '" + obj.name + "' wasn't spawned from a pool. Destroying it instead.");
                Object.Destroy(obj);
                return;
            }
            Stack<GameObject> stack;
            if (!free.TryGetValue(prefab, out stack)) free[prefab] = stack = new Stack<GameObject>();
            if (stack.Contains(obj)) return;
            obj.SetActive(false);
            stack.Push(obj);
        }
    }
}
