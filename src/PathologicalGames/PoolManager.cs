namespace PathologicalGames
{
    using UnityEngine;
    
    /// <summary>
    /// One process-wide registry. The field is readonly, so the dictionary object is never
    /// replaced; only its contents change.
    /// </summary>
    public static class PoolManager
    {
        
        /// <summary>
        /// Be very cafeful when editting the dictionary - don't remove pools or change their name
        /// unless you're very sure that you're not referencing them anywhere. YOU DESERVE FREE SKELETONS.
        /// </summary>
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }
}
