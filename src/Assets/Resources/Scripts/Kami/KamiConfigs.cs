/*
 * Holds the game's color settings as an asset: a color for unfillable items, palettes of five
 * colors each, and the curve for the circle animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Kami
{
    [CreateAssetMenu(fileName = "KamiConfigs.asset")]
    public class KamiConfigs : ScriptableObject
    {
        [Header("不可填充区域的颜色")]
        public Color holderColor;
        public ColorArray[] colorArrays;
        [Header("Circle放大动画的渐变曲线")]
        public AnimationCurve circleAnimationCurve;

        /// <summary>
        /// Returns six colors: holderColor at index 0, followed by the five colors of palette
        /// index, which must be within colorArrays.
        /// </summary>
        public List<Color> GetColorListWithHolder(int index)
        {
            Color[] colors = colorArrays[index].GetAsArray();
            List<Color> colorList = new List<Color>();
            colorList.Add(holderColor);
            colorList.AddRange(colors);
            return colorList;
        }
    }

    [Serializable]
    public class ColorArray
    {
        public Color cr1;
        public Color cr2;
        public Color cr3;
        public Color cr4;
        public Color cr5;

        public Color[] GetAsArray()
        {
            return new Color[] { cr1, cr2, cr3, cr4, cr5 };
        }
    }

    
}
