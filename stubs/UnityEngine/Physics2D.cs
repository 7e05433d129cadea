// Stand-in for Unity's 2D physics queries: Collider2D shapes (box, circle, polygon) placed in the world by their
// Transform, and Physics2D point and ray queries over the active, enabled colliders with real geometry. There is no
// simulation (no rigidbodies, no contacts): only what the code and the touch plugin ask.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }

        /// <summary>The world-space box around the shape.</summary>
        public Bounds bounds
        {
            get
            {
                Vector2[] outline = WorldOutline();
                if (outline.Length == 0) return new Bounds(transform.position, Vector3.zero);
                var b = new Bounds(outline[0], Vector3.zero);
                foreach (Vector2 p in outline) b.Encapsulate(p);
                return b;
            }
        }

        /// <summary>Whether a world point is inside the shape of this active, enabled collider.</summary>
        public bool OverlapPoint(Vector2 point)
        {
            return isActiveAndEnabled && Contains(point);
        }

        internal Vector2 ToLocal(Vector2 world)
        {
            return transform.InverseTransformPoint(new Vector3(world.x, world.y, transform.position.z));
        }

        internal Vector2 ToWorld(Vector2 local)
        {
            return transform.TransformPoint(local);
        }

        internal abstract bool Contains(Vector2 world);

        /// <summary>The outline in world space, for bounds and ray hits.</summary>
        internal abstract Vector2[] WorldOutline();

        /// <summary>The distance along a ray (unit direction) to where it enters the shape, or -1 if it misses.</summary>
        internal virtual float RayEntry(Vector2 origin, Vector2 direction)
        {
            if (Contains(origin)) return 0f;
            return Geometry2D.RayToEdges(origin, direction, WorldOutline());
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override bool Contains(Vector2 world)
        {
            Vector2 l = ToLocal(world) - offset;
            return Math.Abs(l.x) <= Math.Abs(size.x) / 2f && Math.Abs(l.y) <= Math.Abs(size.y) / 2f;
        }

        internal override Vector2[] WorldOutline()
        {
            Vector2 h = size / 2f;
            return new[]
            {
                ToWorld(offset + new Vector2(-h.x, -h.y)), ToWorld(offset + new Vector2(-h.x, h.y)),
                ToWorld(offset + new Vector2(h.x, h.y)), ToWorld(offset + new Vector2(h.x, -h.y)),
            };
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        // as in Unity, the circle stays round: its radius scales by the larger of the x and y scales
        Vector2 Center { get { return ToWorld(offset); } }
        float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }

        internal override bool Contains(Vector2 world)
        {
            return (world - Center).sqrMagnitude <= WorldRadius * WorldRadius;
        }

        internal override Vector2[] WorldOutline()
        {
            Vector2 c = Center;
            float r = WorldRadius;
            return new[] { c + new Vector2(-r, -r), c + new Vector2(-r, r), c + new Vector2(r, r), c + new Vector2(r, -r) };
        }

        internal override float RayEntry(Vector2 origin, Vector2 direction)
        {
            Vector2 m = origin - Center;
            float r = WorldRadius;
            float c = m.sqrMagnitude - r * r;
            if (c <= 0f) return 0f;
            float b = Vector2.Dot(m, direction);
            float disc = b * b - c;
            if (b > 0f || disc < 0f) return -1f;
            return -b - (float)Math.Sqrt(disc);
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        readonly List<Vector2[]> paths = new List<Vector2[]>();

        /// <summary>Sets one closed path of the shape (local points); paths inside others make holes.</summary>
        public void SetPath(int index, Vector2[] points)
        {
            while (paths.Count <= index) paths.Add(new Vector2[0]);
            paths[index] = (Vector2[])points.Clone();
        }

        internal override bool Contains(Vector2 world)
        {
            Vector2 l = ToLocal(world) - offset;
            bool inside = false;
            foreach (Vector2[] path in paths)
                if (Geometry2D.InsidePolygon(l, path)) inside = !inside;
            return inside;
        }

        internal override Vector2[] WorldOutline()
        {
            return paths.SelectMany(p => p).Select(p => ToWorld(p + offset)).ToArray();
        }

        internal override float RayEntry(Vector2 origin, Vector2 direction)
        {
            if (Contains(origin)) return 0f;
            float best = -1f;
            foreach (Vector2[] path in paths)
            {
                float d = Geometry2D.RayToEdges(origin, direction, path.Select(p => ToWorld(p + offset)).ToArray());
                if (d >= 0f && (best < 0f || d < best)) best = d;
            }
            return best;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public float distance { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        // the active, enabled colliders on the mask's layers, nearest the camera (lowest z) first, as Unity sorts them
        static IEnumerable<Collider2D> Colliders(int layerMask)
        {
            return Object.FindObjectsOfType<Collider2D>()
                .Where(c => ((1 << c.gameObject.layer) & layerMask) != 0)
                .OrderBy(c => c.transform.position.z);
        }

        public static Collider2D OverlapPoint(Vector2 point)
        {
            return OverlapPoint(point, DefaultRaycastLayers);
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            return Colliders(layerMask).FirstOrDefault(c => c.Contains(point));
        }

        /// <summary>The first collider along the ray within distance; a zero direction finds a collider at the origin.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            if (direction.sqrMagnitude < 1e-12f)
            {
                Collider2D at = OverlapPoint(origin, layerMask);
                return new RaycastHit2D { collider = at, point = at != null ? origin : Vector2.zero };
            }
            Vector2 dir = direction.normalized;
            RaycastHit2D best = new RaycastHit2D();
            float bestDistance = float.PositiveInfinity;
            foreach (Collider2D c in Colliders(layerMask))
            {
                float d = c.RayEntry(origin, dir);
                if (d < 0f || d > distance || d >= bestDistance) continue;
                bestDistance = d;
                best = new RaycastHit2D { collider = c, point = origin + dir * d, distance = d };
            }
            return best;
        }
    }

    internal static class Geometry2D
    {
        /// <summary>Even-odd point in polygon test.</summary>
        internal static bool InsidePolygon(Vector2 p, Vector2[] poly)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
            {
                Vector2 a = poly[i], b = poly[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside;
        }

        /// <summary>The nearest distance along a ray to the edges of a closed outline, or -1.</summary>
        internal static float RayToEdges(Vector2 origin, Vector2 dir, Vector2[] outline)
        {
            float best = -1f;
            int n = outline.Length;
            for (int i = 0; i < n; i++)
            {
                Vector2 a = outline[i], b = outline[(i + 1) % n], e = b - a;
                float denom = dir.x * e.y - dir.y * e.x;
                if (Math.Abs(denom) < 1e-9f) continue;
                Vector2 ao = a - origin;
                float t = (ao.x * e.y - ao.y * e.x) / denom;
                float u = (ao.x * dir.y - ao.y * dir.x) / denom;
                if (t < 0f || u < 0f || u > 1f) continue;
                if (best < 0f || t < best) best = t;
            }
            return best;
        }
    }
}
