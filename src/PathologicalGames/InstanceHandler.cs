/*
 * Routes prefab instantiation and destruction through optional delegate hooks, falling back to
 * Unity's Instantiate and Destroy when no hook is set.
 */
namespace PathologicalGames
{
    using System;
    using UnityEngine;
    
    public static class InstanceHandler
    {
        
        public static InstanceHandler.InstantiateDelegate InstantiateDelegates;
        
        public static InstanceHandler.DestroyDelegate DestroyDelegates;
        
        internal static GameObject InstantiatePrefab(GameObject prefab, Vector3 pos, Quaternion rot)
        {
            if ((InstantiateDelegates != null))
            {
                // With several subscribers every one runs, and the GameObject returned by the last
                // one is the result.
                return InstantiateDelegates(prefab, pos, rot);
            }
            return ((GameObject)(UnityEngine.Object.Instantiate(prefab, pos, rot)));
        }
        
        internal static void DestroyInstance(GameObject instance)
        {
            if ((DestroyDelegates != null))
            {
                DestroyDelegates(instance);
                // Returning here leaves destruction entirely to the hook.
                return;
            }
            UnityEngine.Object.Destroy(instance);
        }
        
        public delegate GameObject InstantiateDelegate(GameObject prefab, Vector3 pos, Quaternion rot);
        
        public delegate void DestroyDelegate(GameObject instance);
    }
}
