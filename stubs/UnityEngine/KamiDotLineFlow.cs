// Part of the engine stand-in (UnityEngine), for Kami, DotLine and Flow: Rect.zero, SpriteRenderer.size (the drawn size,
// the sprite's own size until it is set), LineRenderer.widthMultiplier, GUIUtility.hotControl (no IMGUI control is ever
// hot here), Gizmos (editor drawing: it keeps its colour and draws nothing) and RectTransformUtility.RectangleContainsScreenPoint
// (the screen point's ray through the camera, or straight into the screen without one, met with the rect's plane).
using System;

namespace UnityEngine
{
    public partial struct Rect
    {
        public static Rect zero { get { return new Rect(0f, 0f, 0f, 0f); } }
    }

    public partial class SpriteRenderer
    {
        Vector2? drawSize;
        public Vector2 size
        {
            get
            {
                if (drawSize.HasValue) return drawSize.Value;
                return sprite == null ? Vector2.zero : (Vector2)sprite.bounds.size;
            }
            set { drawSize = value; }
        }
    }

    public partial class LineRenderer
    {
        public float widthMultiplier { get; set; } = 1f;
    }

    public partial class GUIUtility
    {
        public static int hotControl { get; set; }
    }

    public static partial class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static partial class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 origin, direction;
            if (cam == null)
            {
                origin = new Vector3(screenPoint.x, screenPoint.y, 0f);
                direction = Vector3.forward;
            }
            else
            {
                origin = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, cam.nearClipPlane));
                direction = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, cam.nearClipPlane + 1f)) - origin;
            }
            Vector3 normal = rect.forward;
            float facing = Vector3.Dot(normal, direction);
            if (Math.Abs(facing) < 1e-6f) return false;
            float distance = Vector3.Dot(normal, rect.position - origin) / facing;
            Vector3 local = rect.InverseTransformPoint(origin + direction * distance);
            return rect.rect.Contains(new Vector2(local.x, local.y));
        }
    }
}
