/*
 * Geometric tests in the x,y plane that the level generator uses to reject new points: segment
 * intersection with and without touching endpoints, strict point-in-triangle, point equality and
 * point-on-segment. The intersection tests scale coordinates by 10,000,000 into longs before
 * forming the determinant. The point helpers compare with Mathf.Approximately.
 */
using UnityEngine;

public class TangramCheckCollision {

    //判断线段是否相交(不含端点相交)
    public static bool IsIntersectingAlternative(Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4)
    {
        // Coordinates become fixed-point longs, so 0.5 becomes 5,000,000. The products are formed
        // in long and the results are then converted to float.
        int multiple = 10000000;
        FixedVector3 A = new FixedVector3(v1, multiple);
        FixedVector3 B = new FixedVector3(v2, multiple);
        FixedVector3 C = new FixedVector3(v3, multiple);
        FixedVector3 D = new FixedVector3(v4, multiple);

        bool hit = false;

        // de is the cross product of the two direction vectors. Zero means the segments are
        // parallel or collinear, and such segments are never reported as crossing.
        float de = (D.y - C.y) * (B.x - A.x) - (D.x - C.x) * (B.y - A.y);
        if (de != 0)
        {
            // r is the parameter along AB and s the parameter along CD. Both lying in [0,1] means
            // the two lines meet within both segments.
            float r = (float)((D.x - C.x) * (A.y - C.y) - (D.y - C.y) * (A.x - C.x)) / de;
            float s = (float)((B.x - A.x) * (A.y - C.y) - (B.y - A.y) * (A.x - C.x)) / de;

            // Shared endpoints and any endpoint lying on the other segment are excluded, so
            // segments that only touch, such as consecutive edges of a path, do not count.
            if (r >= 0 && r <= 1 && s >= 0 && s <= 1
                && !IsPointEqual(v1, v3) && !IsPointEqual(v1, v4)
                && !IsPointEqual(v2, v3) && !IsPointEqual(v2, v4)
                && !IsPointOnLine(v1, v3, v4) && !IsPointOnLine(v2, v3, v4)
                && !IsPointOnLine(v3, v1, v2) && !IsPointOnLine(v4, v1, v2)
                )
            {
                hit = true;
            }
        }

        return hit;
    }
    //判断线段是否相交(含端点相交)
    public static bool IsIntersecting(Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4)
    {
        int multiple = 10000000;
        FixedVector3 A = new FixedVector3(v1, multiple);
        FixedVector3 B = new FixedVector3(v2, multiple);
        FixedVector3 C = new FixedVector3(v3, multiple);
        FixedVector3 D = new FixedVector3(v4, multiple);

        bool hit = false;

        float de = (D.y - C.y) * (B.x - A.x) - (D.x - C.x) * (B.y - A.y);
        if (de != 0)
        {
            float r = (float)((D.x - C.x) * (A.y - C.y) - (D.y - C.y) * (A.x - C.x)) / de;
            float s = (float)((B.x - A.x) * (A.y - C.y) - (B.y - A.y) * (A.x - C.x)) / de;

            if (r >= 0 && r <= 1 && s >= 0 && s <= 1)
            {
                hit = true;
            }
        }
        return hit;
    }



    /// <summary>
    /// Fixed-point copy of a Vector3. The cast truncates toward zero, so -0.00000015 scaled by
    /// 10,000,000 becomes -1.
    /// </summary>
    private struct FixedVector3
    {
        public long x;
        public long y;
        public long z;
        public FixedVector3(Vector3 point, long mutiple)
        {
            x = (long)(point.x * mutiple);
            y = (long)(point.y * mutiple);
            z = (long)(point.z * mutiple);
        }
    }


    /// <summary>
    /// Barycentric test in which u, v and w are p's weights for p1, p2 and p3. Points on a vertex
    /// or an edge are excluded, so only strictly interior points count; the centroid, for example,
    /// gets u = v = w = 1/3 and passes.
    /// </summary>
    public static bool IsPointInTriangle(Vector3 p, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        bool result = false;

        float den = (p2.y - p3.y) * (p1.x - p3.x) + (p3.x - p2.x) * (p1.y - p3.y);
        float u = ((p2.y - p3.y) * (p.x - p3.x) + (p3.x - p2.x) * (p.y - p3.y)) / den;
        float v = ((p3.y - p1.y) * (p.x - p3.x) + (p1.x - p3.x) * (p.y - p3.y)) / den;
        float w = (1 - u - v);
        if (
            u >= 0 && u <= 1 && v >= 0 && v <= 1 && w >= 0 && w <= 1
            && !IsPointEqual(p, p1) && !IsPointEqual(p, p2) && !IsPointEqual(p, p3)
            && !IsPointOnLine(p, p1, p2) && !IsPointOnLine(p, p2, p3) && !IsPointOnLine(p, p3, p1)
            )
        {
            result = true;
        }
        return result;
    }

    //判断两点是否相等
    public static bool IsPointEqual(Vector3 p1, Vector3 p2)
    {
        // Only x and y are compared, so points that differ only in z count as equal.
        return Mathf.Approximately(p1.x, p2.x) && Mathf.Approximately(p1.y, p2.y);
    }

    //判断p在线段p1——p2上
    public static bool IsPointOnLine(Vector3 p, Vector3 p1, Vector3 p2)
    {
        // p is on the segment when the path through p is approximately as long as the segment
        // itself. For p1 (0,0), p2 (2,0) and p (1,0), 1 + 1 equals 2. Approximately uses a tight
        // relative tolerance, so only points almost exactly on the segment pass.
        float d0 = Vector2.Distance(p, p1) + Vector2.Distance(p, p2);
        float d1 = Vector2.Distance(p1, p2);
        return Mathf.Approximately(d0, d1);
    }

}
