// Stand-in for Sebastian Lague's polygon triangulation (Sebastian.Geometry): Polygon (a hull and optional holes),
// Triangulator (ear clipping, holes joined to the hull by bridges) and Maths2D.SideOfLine. Triangle indices refer to the
// points in the order given (hull first, then each hole) and the triangles are clockwise, as Unity meshes face.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sebastian.Geometry
{
    public class Polygon
    {
        internal readonly Vector2[] points;
        internal readonly int hullCount;
        internal readonly int[][] holes;

        public Polygon(Vector2[] hull, Vector2[][] holes)
        {
            var all = new List<Vector2>(hull);
            this.holes = new int[holes.Length][];
            for (int h = 0; h < holes.Length; h++)
            {
                this.holes[h] = new int[holes[h].Length];
                for (int i = 0; i < holes[h].Length; i++)
                {
                    this.holes[h][i] = all.Count;
                    all.Add(holes[h][i]);
                }
            }
            points = all.ToArray();
            hullCount = hull.Length;
        }

        public Polygon(Vector2[] hull) : this(hull, new Vector2[0][])
        {
        }
    }

    public static class Maths2D
    {
        /// <summary>1 if c lies left of the line from a to b, -1 if right, 0 if on it.</summary>
        public static int SideOfLine(Vector2 a, Vector2 b, Vector2 c)
        {
            float cross = (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
            return cross > 0f ? 1 : cross < 0f ? -1 : 0;
        }
    }

    public class Triangulator
    {
        const float Epsilon = 1e-6f;
        readonly Polygon polygon;

        public Triangulator(Polygon polygon)
        {
            this.polygon = polygon;
        }

        /// <summary>The triangles, three point indices each.</summary>
        public int[] Triangulate()
        {
            Vector2[] pts = polygon.points;
            var ring = new List<int>();
            for (int i = 0; i < polygon.hullCount; i++) ring.Add(i);
            if (SignedArea(ring) < 0f) ring.Reverse();
            var holes = new List<List<int>>();
            foreach (int[] hole in polygon.holes)
            {
                var h = new List<int>(hole);
                if (h.Count < 3) continue;
                if (SignedArea(h) > 0f) h.Reverse();
                holes.Add(h);
            }
            // join the holes to the outline, rightmost hole first, each by a bridge to a vertex it can see
            holes.Sort((a, b) => MaxX(b).CompareTo(MaxX(a)));
            for (int k = 0; k < holes.Count; k++) Bridge(ring, holes[k], holes, k);

            var tris = new List<int>();
            var v = new List<int>(ring);
            while (v.Count > 3)
            {
                int ear = FindEar(v);
                int n = v.Count;
                int prev = v[(ear + n - 1) % n], cur = v[ear], next = v[(ear + 1) % n];
                if (Math.Abs(Cross(pts[prev], pts[cur], pts[next])) > Epsilon)
                {
                    tris.Add(prev);
                    tris.Add(next);
                    tris.Add(cur);
                }
                v.RemoveAt(ear);
            }
            if (v.Count == 3 && Math.Abs(Cross(pts[v[0]], pts[v[1]], pts[v[2]])) > Epsilon)
            {
                tris.Add(v[0]);
                tris.Add(v[2]);
                tris.Add(v[1]);
            }
            return tris.ToArray();
        }

        float SignedArea(List<int> ring)
        {
            Vector2[] pts = polygon.points;
            float a = 0f;
            for (int i = 0; i < ring.Count; i++)
            {
                Vector2 p = pts[ring[i]], q = pts[ring[(i + 1) % ring.Count]];
                a += p.x * q.y - q.x * p.y;
            }
            return a / 2f;
        }

        float MaxX(List<int> ring)
        {
            float m = float.NegativeInfinity;
            foreach (int i in ring) m = Math.Max(m, polygon.points[i].x);
            return m;
        }

        static float Cross(Vector2 a, Vector2 b, Vector2 c)
        {
            return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
        }

        void Bridge(List<int> ring, List<int> hole, List<List<int>> holes, int holeIndex)
        {
            Vector2[] pts = polygon.points;
            int m = 0;
            for (int i = 1; i < hole.Count; i++) if (pts[hole[i]].x > pts[hole[m]].x) m = i;
            Vector2 mp = pts[hole[m]];
            var order = new List<int>();
            for (int i = 0; i < ring.Count; i++) order.Add(i);
            order.Sort((a, b) => (pts[ring[a]] - mp).sqrMagnitude.CompareTo((pts[ring[b]] - mp).sqrMagnitude));
            int at = order[0];
            foreach (int i in order)
            {
                Vector2 p = pts[ring[i]];
                if (!CrossesAny(mp, p, ring) && !CrossesAny(mp, p, hole) && !CrossesOtherHoles(mp, p, holes, holeIndex))
                {
                    at = i;
                    break;
                }
            }
            // ... P, M, the hole round to M again, P, ...
            var joined = new List<int>();
            for (int k = 0; k <= hole.Count; k++) joined.Add(hole[(m + k) % hole.Count]);
            joined.Add(ring[at]);
            ring.InsertRange(at + 1, joined);
        }

        bool CrossesOtherHoles(Vector2 a, Vector2 b, List<List<int>> holes, int joined)
        {
            for (int k = joined + 1; k < holes.Count; k++) if (CrossesAny(a, b, holes[k])) return true;
            return false;
        }

        // whether segment ab properly crosses an edge of the ring (edges sharing an end point with it don't count)
        bool CrossesAny(Vector2 a, Vector2 b, List<int> ring)
        {
            Vector2[] pts = polygon.points;
            for (int i = 0; i < ring.Count; i++)
            {
                Vector2 c = pts[ring[i]], d = pts[ring[(i + 1) % ring.Count]];
                if (c == a || c == b || d == a || d == b) continue;
                float d1 = Cross(a, b, c), d2 = Cross(a, b, d), d3 = Cross(c, d, a), d4 = Cross(c, d, b);
                if (((d1 > 0f && d2 < 0f) || (d1 < 0f && d2 > 0f)) && ((d3 > 0f && d4 < 0f) || (d3 < 0f && d4 > 0f))) return true;
            }
            return false;
        }

        // a convex vertex whose triangle holds no other vertex; failing that (degenerate input) the most convex one
        int FindEar(List<int> v)
        {
            Vector2[] pts = polygon.points;
            int n = v.Count, best = 0;
            float bestCross = float.NegativeInfinity;
            for (int i = 0; i < n; i++)
            {
                Vector2 a = pts[v[(i + n - 1) % n]], b = pts[v[i]], c = pts[v[(i + 1) % n]];
                float cross = Cross(a, b, c);
                if (Math.Abs(cross) <= Epsilon) return i;
                if (cross > bestCross)
                {
                    bestCross = cross;
                    best = i;
                }
                if (cross < 0f) continue;
                bool empty = true;
                for (int j = 0; j < n && empty; j++)
                {
                    Vector2 p = pts[v[j]];
                    if (p == a || p == b || p == c) continue;
                    if (InTriangle(p, a, b, c)) empty = false;
                }
                if (empty) return i;
            }
            return best;
        }

        static bool InTriangle(Vector2 p, Vector2 a, Vector2 b, Vector2 c)
        {
            return Cross(a, b, p) >= -Epsilon && Cross(b, c, p) >= -Epsilon && Cross(c, a, p) >= -Epsilon;
        }
    }
}
