/*
 * Decides the winding order of a 2D polygon from the sign of its summed edge terms.
 */
using UnityEngine;


public class SharpUtils
{
    public static bool PointsAreCounterClockwise(Vector2[] testPoints)
    {
        var sum = 0f;

        // Sum the signed edge terms of the polygon
        for (int index = 0; index < testPoints.Length; index++)
        {
            var A = testPoints[index];
            var next = (index + 1) % testPoints.Length;
            var B = testPoints[next];
            sum += (B.x - A.x) * (B.y + A.y);
        }

        // A negative sum means counter-clockwise with y pointing up; e.g. (0,0),(1,0),(0,1) gives
        // 0 - 1 + 0 = -1, so true, and an empty array gives false.
        return sum < 0;
    }
}
