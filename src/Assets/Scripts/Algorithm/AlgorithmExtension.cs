/*
 * Extensions for treating a Vector2 as an integer grid coordinate and for comparing two int grids
 * element by element.
 */
using UnityEngine;

public static class AlgorithmExtension
{
    //Vector2 当作格子坐标 (行, 列) 使用时的整数行
    public static int getIntX(this Vector2 v)
    {
        // Rounding absorbs float error after repeated moves, for example 2.9999 becomes 3.
        return Mathf.RoundToInt(v.x);
    }

    //Vector2 当作格子坐标 (行, 列) 使用时的整数列
    public static int getIntY(this Vector2 v)
    {
        return Mathf.RoundToInt(v.y);
    }

    //两个二维数组大小相同，每个元素都相等
    public static bool deepEqual(this int[,] a, int[,] b)
    {
        // Sizes are compared before elements, so the loop never indexes past b; a null b returns
        // false.
        if (b == null || a.GetLength(0) != b.GetLength(0) || a.GetLength(1) != b.GetLength(1))
        {
            return false;
        }
        for (int i = 0; i < a.GetLength(0); i++)
        {
            for (int j = 0; j < a.GetLength(1); j++)
            {
                if (a[i, j] != b[i, j])
                {
                    return false;
                }
            }
        }
        return true;
    }
}
