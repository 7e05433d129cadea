// Part of the engine stand-in (Unity's own members that the Blocks, NumberLink and Fill code calls): Vector4 value
// equality (Dictionary keys), Rect.zero, Material.mainTexture, LineRenderer.widthMultiplier, GUIUtility.hotControl
// (no IMGUI control is ever hot here), Gizmos (editor drawing: it keeps its colour and draws nothing) and
// LayoutUtility.GetPreferredHeight (for LoopVerticalScrollRect, under the Blocks level selector).
using System;
using UnityEngine.UI;

namespace UnityEngine
{
    public partial struct Vector4 : IEquatable<Vector4>
    {
        public bool Equals(Vector4 other) { return x == other.x && y == other.y && z == other.z && w == other.w; }
        public override bool Equals(object other) { return other is Vector4 && Equals((Vector4)other); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
    }

    public partial struct Rect
    {
        public static Rect zero { get { return new Rect(0f, 0f, 0f, 0f); } }
    }

    public partial class Material
    {
        public Texture mainTexture { get; set; }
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
        public static void DrawIcon(Vector3 center, string name) { }
    }
}

namespace UnityEngine.UI
{
    public static partial class LayoutUtility
    {
        // The largest preferred height of the layout elements on the object (Text and Image here, all of priority 0); 0 without any.
        public static float GetPreferredHeight(RectTransform rect)
        {
            float height = 0f;
            foreach (Text text in rect.GetComponents<Text>())
            {
                height = Mathf.Max(height, text.preferredHeight);
            }
            foreach (Image image in rect.GetComponents<Image>())
            {
                Sprite sprite = image.overrideSprite;
                if (sprite != null)
                {
                    height = Mathf.Max(height, sprite.rect.height * 100f / sprite.pixelsPerUnit);
                }
            }
            return height;
        }
    }
}
