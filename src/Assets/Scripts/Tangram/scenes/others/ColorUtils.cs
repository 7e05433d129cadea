/*
 * Parses an HTML colour string to a Color, ignoring TryParseHtmlString's success flag.
 */
using UnityEngine;

public class ColorUtils {

    public static Color parseColorStr(string hexColor) {
        Color color = new Color();
        ColorUtility.TryParseHtmlString(hexColor, out color);
        return color;
    }
}
