/*
 * Serializable level record: int arrays for the graph, starting lines and extra lines, hint steps,
 * and the game mode stored as an int in m.
 */
using UnityEngine;
using System;

namespace DotLine
{
    //用来表示图形、线、提示
    [Serializable]
    public class DotLineLevel
    {
        public int[] graphs;
        public int[] lines;
        public int[] extras;
        public DotLineHint[] hints;
        public int m;
    }

    [Serializable]
    public class DotLineHint
    {
        public int p;
        public int k;

        /// <summary>
        /// A hint whose p and k are both 0 marks a double-click step.
        /// </summary>
        public bool IsDoubleClick()
        {
            return p == 0 && k == 0;
        }
    }

}
