/*
 * Compares floats within a tolerance and turns the offset between two 2D points into an angle in
 * degrees. CalculateDegree uses Approximately to treat a nearly zero x offset as a vertical line
 * before it picks a quadrant.
 */
using UnityEngine;

public static class GameUtils
{
    public static bool Approximately(float a, float b, float threshold = 0.001f)
    {
        // The sign flip below makes this an absolute-difference test with an inclusive bound. For
        // example, 1.0005 and 1 differ by 0.0005, which is within 0.001, so the result is true.
        float change = a - b;
        if(change < 0){
            return (change*-1) <= threshold;
        }
        return change <= threshold;
    }

    /// <summary>
    /// Calculates the degree.
    /// x
    /// ^
    /// |
    /// |--->y
    /// 2点坐标得出角度 y轴向下
    /// </summary>
    /// <returns>The degree.</returns>
    /// <param name="start">Start.</param>
    /// <param name="end">End.</param>
    public static float CalculateDegree(Vector2 start,Vector2 end){
        var y = Mathf.Abs(start.y - end.y);
        var x = Mathf.Abs(start.x - end.x);
        // Atan2 of the absolute offsets gives a base angle from 0 to 90; the branches below map it
        // onto the right quadrant.
        var atan = Mathf.Atan2(y,x);
        var degree = Mathf.Rad2Deg * atan;
        var dx = end.x - start.x;
        var dy = end.y - start.y;
        if(Approximately(dx,0))
        {
            if(dy < 0)
            {
                return 180f + degree;
            }
            else
            {
                return degree;
            }
        }
        if(dx > 0f)
        {
            if(dy < 0f)
            {
                // For example, from (0,0) to (1,-1) the base angle is 45, so this returns 315.
                return 360 - degree;
            }
            else if(dy > 0f)
            {
                return degree;
            }
            else
            {
                return degree;
            }
        }
        else if(dx < 0f)
        {
            if(dy > 0f)
            {
                return 180f - degree;
            }
            else
            {
                // This branch also covers dy of zero, so a point straight to the left gives 180.
                return 180f + degree;
            }
        }
        return degree;
    }


}
