// Part of the engine stand-in (UnityEngine), for Kami, DotLine and Flow: RectTransformUtility.RectangleContainsScreenPoint
// (the screen point's ray through the camera, or straight into the screen without one, met with the rect's plane).
using System;

namespace UnityEngine
{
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
