// Stand-in for EasyTouch (HedgehogTeam.EasyTouch): one finger (index 0) driven by the stand-in's pointer. Each frame it
// reads Input (mouse button 0 and mousePosition) and raises On_TouchStart on the press, On_TouchDown every later frame
// while held, On_Drag while held and moving, On_TouchUp on the release. The picked 2D collider object (through
// Camera.main) and the UI element under the pointer are found when the touch starts and kept for the whole touch, as
// EasyTouch keeps the picked object of a drag. Needs no component in the scene: it starts when a handler subscribes.
using System;
using UnityEngine;
using UnityEngine.StandIn;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public int fingerIndex;
        public Vector2 position;
        public Vector2 deltaPosition;
        public GameObject pickedObject;
        public GameObject pickedUIElement;
        public bool isOverGui;

        /// <summary>The touch position in the world, at the depth (from the main camera) of the given world point.</summary>
        public Vector3 GetTouchToWorldPoint(Vector3 position3D)
        {
            Camera cam = Camera.main;
            if (cam == null) return position;
            float depth = cam.transform.InverseTransformPoint(position3D).z;
            return cam.ScreenToWorldPoint(new Vector3(position.x, position.y, depth));
        }
    }

    public static class EasyTouch
    {
        public delegate void TouchStartHandler(Gesture gesture);
        public delegate void TouchDownHandler(Gesture gesture);
        public delegate void TouchUpHandler(Gesture gesture);
        public delegate void DragHandler(Gesture gesture);

        static TouchStartHandler touchStart;
        static TouchDownHandler touchDown;
        static TouchUpHandler touchUp;
        static DragHandler drag;

        public static event TouchStartHandler On_TouchStart { add { Start(); touchStart += value; } remove { touchStart -= value; } }
        public static event TouchDownHandler On_TouchDown { add { Start(); touchDown += value; } remove { touchDown -= value; } }
        public static event TouchUpHandler On_TouchUp { add { Start(); touchUp += value; } remove { touchUp -= value; } }
        public static event DragHandler On_Drag { add { Start(); drag += value; } remove { drag -= value; } }

        static readonly Action updater = Update;
        static int lastFrame;
        static bool touching;
        static Vector2 lastPosition;
        static GameObject picked, pickedUI;

        static void Start()
        {
            // Engine.Reset clears the frame updaters and restarts the frame count: forget the touch, register again
            if (Time.frameCount < lastFrame) touching = false;
            lastFrame = Time.frameCount;
            Engine.RemoveFrameUpdater(updater);
            Engine.AddFrameUpdater(updater);
        }

        static void Update()
        {
            lastFrame = Time.frameCount;
            Vector2 pos = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                touching = true;
                lastPosition = pos;
                picked = PickObject(pos);
                pickedUI = Pointer.RaycastUI(pos);
                Raise(touchStart, pos, Vector2.zero);
            }
            else if (touching && Input.GetMouseButton(0))
            {
                Vector2 delta = pos - lastPosition;
                lastPosition = pos;
                Raise(touchDown, pos, delta);
                if (delta.sqrMagnitude > 0f) Raise(drag, pos, delta);
            }
            if (touching && Input.GetMouseButtonUp(0))
            {
                Vector2 delta = pos - lastPosition;
                lastPosition = pos;
                touching = false;
                Raise(touchUp, pos, delta);
            }
        }

        static GameObject PickObject(Vector2 screen)
        {
            Camera cam = Camera.main;
            if (cam == null) return null;
            Vector3 world = cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, -cam.transform.position.z));
            Collider2D hit = Physics2D.OverlapPoint(world);
            return hit != null ? hit.gameObject : null;
        }

        static void Raise(Delegate handlers, Vector2 pos, Vector2 delta)
        {
            if (handlers == null) return;
            foreach (Delegate d in handlers.GetInvocationList())
            {
                var gesture = new Gesture
                {
                    fingerIndex = 0,
                    position = pos,
                    deltaPosition = delta,
                    pickedObject = picked != null ? picked : null,
                    pickedUIElement = pickedUI != null ? pickedUI : null,
                };
                gesture.isOverGui = gesture.pickedUIElement != null;
                try { d.DynamicInvoke(gesture); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }
    }
}
