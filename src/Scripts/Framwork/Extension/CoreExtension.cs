/*
 * AddOrReplace writes through the indexer, so an existing key is overwritten where Dictionary.Add
 * would throw.
 */
using System.Collections.Generic;

namespace Algorithms
{
    /// <summary>
    /// 集合扩展
    /// </summary>
    public static class CoreExtension
    {
        public static void AddOrReplace<TK, TV>(this Dictionary<TK, TV> dictionary, TK key, TV value)
        {
            dictionary[key] = value;
        }
    }
}
