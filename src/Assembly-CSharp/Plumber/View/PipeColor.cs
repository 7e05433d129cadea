/*
 * Maps an EColor to a fixed display color and paints the pipe images under this object, leaving
 * its own image for the cell background. isMulColor treats the EColor value as bit flags.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Plumber
{
    /// <summary>
    /// 着色: SetColor 给子节点的图(水管)着色, SetBackGroundColor 给自身的图(格子背景)着色
    /// </summary>
    public class PipeColor : MonoBehaviour
    {
        public static Color COLOR_WHITE = Color.white;

        public static Color GetColor(EColor eColor)
        {
            switch (eColor)
            {
                case EColor.Red:
                    return new Color(0.94f, 0.33f, 0.31f);
                case EColor.Blue:
                    return new Color(0.26f, 0.6f, 0.96f);
                case EColor.Purple:
                    return new Color(0.61f, 0.35f, 0.85f);
                default:
                    // Any value not listed, White included, falls back to white.
                    return COLOR_WHITE;
            }
        }

        /// <summary>
        /// 由多种基础色混合而成的颜色 (只能做终点)
        /// </summary>
        public static bool isMulColor(EColor eColor)
        {
            int v = (int)eColor;
            // v & (v - 1) clears the lowest set bit, so the result is nonzero only when two or
            // more bits are set: 3 gives 2, true; 4 gives 0, false; 0 gives 0, false.
            return (v & (v - 1)) != 0;
        }

        public void SetColor(EColor eColor)
        {
            SetColor(GetColor(eColor));
        }

        public void SetColor(Color color)
        {
            foreach (var image in GetComponentsInChildren<Image>(true))
            {
                // GetComponentsInChildren includes this object and inactive children; skipping
                // self leaves the background image untouched.
                if (image.gameObject != gameObject)
                {
                    image.color = color;
                }
            }
        }

        public void SetBackGroundColor(Color color)
        {
            var image = GetComponent<Image>();
            if (image != null)
            {
                image.color = color;
            }
        }
    }
}
