/*
 * Holds a palette of color pairs and a line bounce curve as a Unity asset, and draws colors from
 * it. A single pick may repeat, while a set of picks uses distinct pairs. OnEnable builds an index
 * array once so that RandomColor(size) can draw without replacement from a copy of it. Each
 * ColorPair returns its main or mirror color depending on an active flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DotLine
{
    [CreateAssetMenu(fileName = "DotLineConfigs.asset")]
    public class DotLineConfigs : ScriptableObject
    {
        public ColorPair[] colorPairs;

        [Header("线条的回弹渐变曲线")]
        public AnimationCurve lineBounceCurve;

        private int[] indexArray;

        private void OnEnable()
        {
            // Rebuilt each time the asset is enabled; RandomColor(size) copies it and never
            // changes it.
            indexArray = new int[colorPairs.Length];
            for (int i = 0; i < colorPairs.Length; i++)
            {
                indexArray[i] = i;
            }
        }

        public ColorPair RandomColor()
        {
            int index = UnityEngine.Random.Range(0, colorPairs.Length);
            return colorPairs[index];
        }

        /// <summary>
        /// Each chosen index is removed from the copied list, so no pair repeats; with 4 pairs and
        /// size 2, the second draw picks from the 3 left. size must not exceed colorPairs.Length,
        /// because once the list is empty there is no element to read.
        /// </summary>
        public ColorPair[] RandomColor(int size)
        {
            List<int> colorIndexList = new List<int>(indexArray);
            ColorPair[] result = new ColorPair[size];
            for (int i = 0; i < size; i++)
            {
                int index = UnityEngine.Random.Range(0, colorIndexList.Count);
                int indexValue = colorIndexList[index];
                result[i] = colorPairs[indexValue];
                colorIndexList.RemoveAt(index);
            }
            return result;
        }
    }

    [Serializable]
    public class ColorPair
    {
        public Color mainColor;
        public Color mirrorColor;

        public Color GetColor(bool isActive)
        {
            if (isActive)
            {
                return mainColor;
            }
            return mirrorColor;
        }
    }
}
