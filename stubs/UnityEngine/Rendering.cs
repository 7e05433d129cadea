// Stand-in for the parts of UnityEngine that map the screen and the world: Camera (orthographic and perspective
// projection with real math), Canvas and CanvasScaler (a root canvas covers the 1080x1920 screen), CanvasGroup.
// Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public partial class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture { get; set; }

        public static Camera main
        {
            get
            {
                // Enabled state is not checked, and among several tagged cameras the lowest depth
                // wins. Unity's Camera.main gives the first enabled camera tagged MainCamera.
                return Object.FindObjectsOfType<Camera>().Where(c => c.CompareTag("MainCamera")).OrderBy(c => c.depth).FirstOrDefault();
            }
        }
        /// <summary>
        /// Disabled cameras are counted too, while Unity's allCameras lists only enabled ones.
        /// </summary>
        public static Camera[] allCameras { get { return Object.FindObjectsOfType<Camera>(); } }
        public static int allCamerasCount { get { return allCameras.Length; } }

        public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
        public int pixelHeight { get { return (int)(Screen.height * rect.height); } }
        public Rect pixelRect { get { return new Rect(Screen.width * rect.x, Screen.height * rect.y, pixelWidth, pixelHeight); } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        // half the size of the view at camera-space depth z
        Vector2 HalfExtent(float z)
        {
            float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            Vector2 e = HalfExtent(v.z);
            return new Vector3((v.x / e.x + 1f) * 0.5f, (v.y / e.y + 1f) * 0.5f, v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            Vector2 e = HalfExtent(p.z);
            Vector3 v = new Vector3((p.x * 2f - 1f) * e.x, (p.y * 2f - 1f) * e.y, p.z);
            return transform.position + transform.rotation * v;
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Rect r = pixelRect;
            return ViewportToWorldPoint(new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z));
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) { Rect r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
        public Vector3 ViewportToScreenPoint(Vector3 p) { Rect r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
        /// <summary>
        /// Draws nothing, unlike Unity, which renders the camera's view at once.
        /// </summary>
        public void Render() { }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed partial class Canvas : Behaviour
    {
        RenderMode mode;
        Camera cam;
        public RenderMode renderMode { get { return mode; } set { mode = value; Layout(); } }
        public Camera worldCamera { get { return cam; } set { cam = value; Layout(); } }
        public float planeDistance { get; set; } = 100f;
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        /// <summary>
        /// Setting this does not lay out the canvas again here; the new factor reaches size and
        /// scale only when renderMode or worldCamera is next set. Unity applies it to a root canvas
        /// by itself.
        /// </summary>
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public bool pixelPerfect { get; set; }
        public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }
        public Canvas rootCanvas
        {
            get
            {
                Canvas c = this;
                for (Transform t = transform.parent; t != null; t = t.parent) { Canvas p = t.gameObject.GetComponentNoCreate(typeof(Canvas)) as Canvas; if (p != null) c = p; }
                return c;
            }
        }
        /// <summary>
        /// Does nothing here, whereas Unity runs pending canvas layout at once; layout happens only
        /// inside the renderMode and worldCamera setters.
        /// </summary>
        public static void ForceUpdateCanvases() { }

        /// <summary>A root canvas in screen space covers the screen: its size, place and scale follow the screen and the camera.</summary>
        internal void Layout()
        {
            if (!isRootCanvas || mode == RenderMode.WorldSpace) return;
            var rt = (RectTransform)transform;
            float sf = scaleFactor <= 0f ? 1f : scaleFactor;
            rt.sizeDelta = new Vector2(Screen.width / sf, Screen.height / sf);
            rt.pivot = new Vector2(0.5f, 0.5f);
            if (mode == RenderMode.ScreenSpaceCamera && cam != null)
            {
                Transform ct = cam.transform;
                rt.position = ct.position + ct.forward * planeDistance;
                rt.rotation = ct.rotation;
                float unitsPerPixel = 2f * (cam.orthographic ? cam.orthographicSize : planeDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad)) / Screen.height;
                SetWorldScale(unitsPerPixel * sf);
            }
            else
            {
                rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
                rt.rotation = Quaternion.identity;
                SetWorldScale(sf);
            }
        }
        void SetWorldScale(float s)
        {
            Vector3 p = transform.parent == null ? Vector3.one : transform.parent.lossyScale;
            transform.localScale = new Vector3(s / p.x, s / p.y, s / p.z);
        }

        /// <summary>Screen point of a world point on this canvas.</summary>
        internal Vector2 ToScreen(Vector3 world)
        {
            Canvas root = rootCanvas;
            if (root.mode == RenderMode.ScreenSpaceOverlay || (root.mode == RenderMode.ScreenSpaceCamera && root.cam == null)) return world;
            Camera c = root.cam ?? Camera.main;
            return c == null ? (Vector2)world : (Vector2)c.WorldToScreenPoint(world);
        }
    }

    public sealed partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        bool on = true;
        Material[] mats = { new Material() };
        public bool enabled { get { return on; } set { on = value; } }
        /// <summary>
        /// Gives the same object as sharedMaterial, so a change through it reaches every holder.
        /// Unity makes the renderer its own copy on first read.
        /// </summary>
        public Material material { get { return mats[0]; } set { mats[0] = value; } }
        public Material sharedMaterial { get { return mats[0]; } set { mats[0] = value; } }
        public Material[] materials { get { return mats; } set { mats = value; } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        /// <summary>
        /// Only the enabled flag and the active state count here; Unity reports whether any camera
        /// sees the renderer.
        /// </summary>
        public bool isVisible { get { return on && gameObject.activeInHierarchy; } }
    }

    public partial class SpriteRenderer : Renderer
    {
        Vector2? drawSize;
        /// <summary>The drawn size: the sprite's own size until it is set.</summary>
        public Vector2 size
        {
            get
            {
                if (drawSize.HasValue) return drawSize.Value;
                return sprite == null ? Vector2.zero : (Vector2)sprite.bounds.size;
            }
            set { drawSize = value; }
        }
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public partial class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public int positionCount
        {
            get { return points.Length; }
            set { Array.Resize(ref points, Math.Max(0, value)); }
        }
        public void SetPosition(int index, Vector3 position) { points[index] = position; }
        public Vector3 GetPosition(int index) { return points[index]; }
        public void SetPositions(Vector3[] positions) { positionCount = positions.Length; Array.Copy(positions, points, positions.Length); }
        public int GetPositions(Vector3[] positions) { Array.Copy(points, positions, Math.Min(points.Length, positions.Length)); return points.Length; }
        public float widthMultiplier { get; set; } = 1f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;
    }

    public sealed partial class GUISkin : Object { }

    public sealed partial class AudioListener : Behaviour { }

    public partial class GUIUtility
    {
        /// <summary>No IMGUI control is ever hot here.</summary>
        public static int hotControl { get; set; }
    }

    /// <summary>Editor drawing: keeps its colour and draws nothing.</summary>
    public static partial class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }

    public static partial class GUI
    {
        public static GUISkin skin { get; set; }
        /// <summary>
        /// Always false, where Unity returns true on the frame the button is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
    }
}
