// Part of the engine stand-in (Unity's own members that the OneStroke, UnrollBall and Plumber code calls):
// UnityException, Rect.zero, SpriteRenderer.size (the drawn size, the sprite's own size until it is set),
// GUIUtility.hotControl (no IMGUI control is ever hot here) and Gizmos (editor drawing: it keeps its colour and draws nothing).
using System;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException() : base("A Unity Runtime error occurred!") { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception innerException) : base(message, innerException) { }
    }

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
                return sprite != null ? (Vector2)sprite.bounds.size : Vector2.zero;
            }
            set { drawSize = value; }
        }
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
}
