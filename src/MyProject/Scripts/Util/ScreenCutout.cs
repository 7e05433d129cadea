/*
 * Reports whether the screen is exactly 1125 by 2436 pixels, and returns fixed top and bottom
 * heights of 90 and 102.
 */
using UnityEngine;

public class ScreenCutout
{
	public static bool IsCutoutScreen()
	{
		return Screen.width == 1125 && Screen.height == 2436;
	}

    public static float GetTopHeight()
    {
        return 90f;
    }

    public static float GetBottomHeight()
    {
        return 102f;
    }

}
