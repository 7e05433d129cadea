// Stand-in for UnityEngine.Input (mouse, touches, keys), and the stand-in's Pointer, not a Unity API: the host and the
// tests press, move and release it; Input reports it frame by frame and the EventSystem events go to the UI under it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum KeyCode { None = 0, LeftControl = 306, LeftAlt = 308 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public partial struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static partial class Input
    {
        internal static Vector3 pointer;
        static Vector3 lastPointer;
        internal static readonly bool[] held = new bool[3];
        static readonly bool[] down = new bool[3], up = new bool[3], pendingDown = new bool[3], pendingUp = new bool[3];

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported { get { return true; } }
        public static Vector3 mousePosition { get { return pointer; } }
        public static bool GetMouseButton(int button) { return held[button] || down[button]; }
        public static bool GetMouseButtonDown(int button) { return down[button]; }
        public static bool GetMouseButtonUp(int button) { return up[button]; }
        public static bool anyKey { get { return held.Any(b => b); } }
        public static bool anyKeyDown { get { return down.Any(b => b); } }
        /// <summary>
        /// Keys are never pressed in this stub: all three return false, while Unity reports the
        /// keyboard, and anyKey and anyKeyDown see only the three pointer buttons.
        /// </summary>
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }

        /// <summary>
        /// The left button doubles as a single touch here, so touchCount is 0 or 1; in Unity a
        /// mouse makes no touches.
        /// </summary>
        public static int touchCount { get { return held[0] || down[0] || up[0] ? 1 : 0; } }
        public static Touch GetTouch(int index)
        {
            if (index != 0 || touchCount == 0) throw new ArgumentException("Index out of bounds.");
            TouchPhase phase = down[0] ? TouchPhase.Began : up[0] ? TouchPhase.Ended : pointer != lastPointer ? TouchPhase.Moved : TouchPhase.Stationary;
            // tapCount is always 1 and fingerId 0 here, while Unity counts quick repeated taps.
            return new Touch { fingerId = 0, position = pointer, deltaPosition = pointer - lastPointer, phase = phase, tapCount = 1 };
        }
        public static Touch[] touches { get { return touchCount == 0 ? new Touch[0] : new[] { GetTouch(0) }; } }

        internal static void Press(int button) { held[button] = true; pendingDown[button] = true; }
        internal static void Release(int button) { held[button] = false; pendingUp[button] = true; }
        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++) { down[i] = pendingDown[i]; up[i] = pendingUp[i]; pendingDown[i] = pendingUp[i] = false; }
        }
        internal static void EndFrame() { lastPointer = pointer; }
        internal static void Reset()
        {
            for (int i = 0; i < 3; i++) held[i] = down[i] = up[i] = pendingDown[i] = pendingUp[i] = false;
            pointer = lastPointer = Vector3.zero;
        }
    }
}

namespace UnityEngine.StandIn
{
    public static partial class Pointer
    {
        static PointerEventData data;

        static PointerEventData.InputButton ButtonOf(int b) { return b == 1 ? PointerEventData.InputButton.Right : b == 2 ? PointerEventData.InputButton.Middle : PointerEventData.InputButton.Left; }

        /// <summary>The screen point of an object: the centre of a UI rect, or a world object seen by the main camera.</summary>
        public static Vector2 ScreenOf(GameObject go)
        {
            LayoutCanvases();
            Canvas canvas = go.GetComponentInParent<Canvas>();
            var rt = (RectTransform)go.transform;
            if (canvas != null) return canvas.ToScreen(rt.TransformPoint(rt.rect.center));
            Camera cam = Camera.main;
            return cam == null ? (Vector2)go.transform.position : (Vector2)cam.WorldToScreenPoint(go.transform.position);
        }

        internal static void LayoutCanvases()
        {
            foreach (Canvas c in Object.FindObjectsOfType<Canvas>()) c.Layout();
        }

        static bool Blocked(GameObject go)
        {
            foreach (CanvasGroup g in go.GetComponentsInParent<CanvasGroup>())
            {
                if (!g.enabled) continue;
                if (!g.blocksRaycasts) return true;
                if (g.ignoreParentGroups) break;
            }
            return false;
        }

        /// <summary>The topmost raycast-target UI graphic under a screen point, as the GraphicRaycaster finds it.</summary>
        public static GameObject RaycastUI(Vector2 screen)
        {
            LayoutCanvases();
            GameObject best = null;
            int bestOrder = int.MinValue;
            var corners = new Vector3[4];
            int index = 0;
            foreach (Graphic g in Object.FindObjectsOfType<Graphic>())
            {
                index++;
                if (!g.raycastTarget || !g.isActiveAndEnabled || Blocked(g.gameObject)) continue;
                Canvas canvas = g.canvas;
                if (canvas == null) continue;
                g.rectTransform.GetWorldCorners(corners);
                Vector2 a = canvas.ToScreen(corners[0]), b = canvas.ToScreen(corners[2]);
                // Only the rect is tested: unlike Unity's GraphicRaycaster, no
                // ICanvasRaycastFilter or alpha hit test is applied, and ties within one sorting
                // order go to the graphic that FindObjectsOfType lists later rather than to draw
                // depth.
                if (screen.x < Math.Min(a.x, b.x) || screen.x > Math.Max(a.x, b.x) || screen.y < Math.Min(a.y, b.y) || screen.y > Math.Max(a.y, b.y)) continue;
                Canvas sorting = g.GetComponentsInParent<Canvas>().FirstOrDefault(c => c.overrideSorting || c.isRootCanvas);
                int order = (sorting == null ? 0 : sorting.sortingOrder) * 100000 + index;
                if (order >= bestOrder) { bestOrder = order; best = g.gameObject; }
            }
            return best;
        }

        public static bool OverUI { get { return RaycastUI(Input.pointer) != null; } }

        /// <summary>Presses the pointer at a screen point; the UI target is the object named, else the one under the point.</summary>
        public static void Press(Vector2 screen, GameObject target = null, int button = 0)
        {
            Input.pointer = screen;
            Input.Press(button);
            if (target == null) target = RaycastUI(screen);
            data = new PointerEventData(EventSystem.current)
            {
                position = screen, pressPosition = screen, button = ButtonOf(button), eligibleForClick = true, clickCount = 1,
                pointerCurrentRaycast = new RaycastResult { gameObject = target, screenPosition = screen },
            };
            data.pointerPressRaycast = data.pointerCurrentRaycast;
            if (target == null) return;
            data.pointerEnter = target;
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerEnterHandler);
            GameObject press = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            data.pointerPress = press ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            data.rawPointerPress = target;
            // Unlike Unity's input module, no initialize-potential-drag event goes to the drag
            // handler here, and the selection is left unchanged.
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
        }

        /// <summary>Moves the held pointer; a move past the drag threshold begins a drag of the pressed object.</summary>
        public static void Move(Vector2 screen, GameObject over = null)
        {
            Input.pointer = screen;
            if (data == null) return;
            data.delta = screen - data.position;
            data.position = screen;
            if (over == null) over = RaycastUI(screen);
            data.pointerCurrentRaycast = new RaycastResult { gameObject = over, screenPosition = screen };
            if (over != data.pointerEnter)
            {
                if (data.pointerEnter != null) ExecuteEvents.ExecuteHierarchy(data.pointerEnter, data, ExecuteEvents.pointerExitHandler);
                data.pointerEnter = over;
                if (over != null) ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.pointerEnterHandler);
            }
            if (data.pointerDrag == null) return;
            EventSystem es = EventSystem.current;
            if (!data.dragging && (screen - data.pressPosition).magnitude >= (es == null ? 10 : es.pixelDragThreshold))
            {
                data.dragging = true;
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                if (data.pointerPress != data.pointerDrag)
                {
                    if (data.pointerPress != null) ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                    data.eligibleForClick = false;
                    data.pointerPress = null;
                    data.rawPointerPress = null;
                }
            }
            if (data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
        }

        /// <summary>Releases the pointer: pointer up, then a click on the pressed object if released over it, else a drop.</summary>
        public static void Release(GameObject over = null, int button = 0)
        {
            Input.Release(button);
            if (data == null) return;
            if (over == null) over = RaycastUI(data.position);
            if (data.pointerPress != null) ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            else if (data.pointerDrag != null && data.dragging)
                ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.dropHandler);
            if (data.pointerDrag != null && data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            if (data.pointerEnter != null) ExecuteEvents.ExecuteHierarchy(data.pointerEnter, data, ExecuteEvents.pointerExitHandler);
            data = null;
        }
    }
}
