/*
 * Computes a polygon's area by triangulating its x,y outline with no holes and summing the area of
 * each triangle using Heron's formula. The z values are ignored.
 */
using Sebastian.Geometry;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShapAreaUtils
{
    public static float computArea(List<Vector3> vertexs)
    {
        float area = 0.0f;
        Sebastian.Geometry.Polygon polygon = new Sebastian.Geometry.Polygon(V3ToV2(vertexs.ToArray()), new Vector2[0][]);
        Triangulator triangulator = new Triangulator(polygon);
        int[] triangles = triangulator.Triangulate();
        for (int i = 0; i < triangles.Length - 1; i += 3)
        {
            Vector2 p1 = (Vector2)vertexs[triangles[i]];
            Vector2 p2 = (Vector2)vertexs[triangles[i + 1]];
            Vector2 p3 = (Vector2)vertexs[triangles[i + 2]];
            //计算三角型的三边的长度
            float lenA = Vector2.Distance(p1, p2);
            float lenB = Vector2.Distance(p2, p3);
            float lenC = Vector2.Distance(p3, p1);
            //使用海伦公式计算面积
            float p = (lenA + lenB + lenC) / 2;
            // Clamping the product at 0 stops rounding on nearly flat triangles from producing a
            // negative value and a NaN root. Example: sides 3, 4 and 5 give p = 6 and
            // sqrt(6·3·2·1) = 6.
            float areaS = (float)Math.Sqrt(Math.Max(0f, p * (p - lenA) * (p - lenB) * (float)(p - lenC)));
 
            area += areaS;
        }
        return area;
    }

    private static UnityEngine.Vector2[] V3ToV2(UnityEngine.Vector3[] tmp)
    {
        Vector2[] ret = new Vector2[tmp.Length];
        for (int i = 0; i < tmp.Length; i++)
        {
            ret[i] = new Vector2(tmp[i].x, tmp[i].y);
        }
        return ret;
    }
}
