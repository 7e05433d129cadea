/*
 * Converts Unity colors to and from six-digit RGB hex strings, clamps channels into the 0–1 range
 * and builds random colors. The hex helpers never read or write alpha.
 */
using UnityEngine;

namespace Blendoku
{
    public class ColorUtil
    {

        public ColorUtil()
        {

        }

        public static string ColorToHex(Color color)
        {
            // Each 0–1 channel is scaled to 0–255 and rounded, then printed as two uppercase hex
            // digits, e.g. (1, 0, 0.5) gives "FF0080" because 127.5 rounds to 128.
            int r = Mathf.RoundToInt(color.r * 255.0f);
            int g = Mathf.RoundToInt(color.g * 255.0f);
            int b = Mathf.RoundToInt(color.b * 255.0f);
            string hex = string.Format("{0:X2}{1:X2}{2:X2}", r, g, b);
            return hex;
        }

        public static Color HexToColor(string hex)
        {
            // Expects at least six hex digits with no leading '#'; shorter or non-hex text makes
            // Substring or byte.Parse throw.
            byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
            float br = (float)r / 255.0f;
            float bg = (float)g / 255.0f;
            float bb = (float)b / 255.0f;
            // The three-argument constructor sets alpha to 1.
            return new Color(br, bg, bb);
        }

        /// <summary>
        /// Clamps r, g and b independently and leaves alpha alone; Color is a struct, so the
        /// caller's variable is unchanged unless it takes the return value.
        /// </summary>
        public static Color CorrectColor(Color color)
        {
            if (color.r > 1)
            {
                color.r = 1.0f;
            }
            if (color.r < 0)
            {
                color.r = 0.0f;
            }
            if (color.g > 1)
            {
                color.g = 1.0f;
            }
            if (color.g < 0)
            {
                color.g = 0.0f;
            }
            if (color.b > 1)
            {
                color.b = 1.0f;
            }
            if (color.b < 0)
            {
                color.b = 0.0f;
            }
            return color;
        }

        public static Color getRandomColor()
        {
            return new Color(getRandom(), getRandom(), getRandom());
        }

        private static float getRandom()
        {
            // The integer overload of Random.Range excludes its upper bound, so channels run from
            // 0/255 to 254/255.
            return (float)Random.Range(0, 255) / 255.0f;
        }

    }
}
