// Stand-in for DOTween (DG.Tweening): the shortcut tweens on engine objects that the project calls (move, scale, rotate,
// jump, path, size, fade, colour, fill), each reading its start value when it starts playing.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener Make(UnityEngine.Object target, float duration, Action startup, Action<float> apply)
        {
            return DOTween.Started(new Tweener(target, duration, startup, apply));
        }

        static float Snap(float v, bool snapping) { return snapping ? (float)Math.Round(v) : v; }
        static Vector2 Snap(Vector2 v, bool snapping) { return snapping ? new Vector2(Snap(v.x, true), Snap(v.y, true)) : v; }
        static Vector3 Snap(Vector3 v, bool snapping) { return snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v; }
        static float Lerp(float a, float b, float p) { return a + (b - a) * p; }

        // ---------- Transform ----------

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 start = Vector3.zero;
            return Make(target, duration, () => start = target.position, p => target.position = Snap(Vector3.LerpUnclamped(start, endValue, p), snapping));
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0f;
            return Make(target, duration, () => start = target.position.y, p =>
            {
                Vector3 pos = target.position;
                target.position = new Vector3(pos.x, Snap(Lerp(start, endValue, p), snapping), pos.z);
            });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 start = Vector3.zero;
            return Make(target, duration, () => start = target.localPosition, p => target.localPosition = Snap(Vector3.LerpUnclamped(start, endValue, p), snapping));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0f;
            return Make(target, duration, () => start = target.localPosition.x, p =>
            {
                Vector3 pos = target.localPosition;
                target.localPosition = new Vector3(Snap(Lerp(start, endValue, p), snapping), pos.y, pos.z);
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = Vector3.one;
            return Make(target, duration, () => start = target.localScale, p => target.localScale = Vector3.LerpUnclamped(start, endValue, p));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>Rotates to world euler angles: Fast takes the shortest way on each axis, FastBeyond360 turns the full
        /// difference (360 is a whole turn).</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 start = Vector3.zero, change = Vector3.zero;
            return Make(target, duration, () =>
            {
                start = target.eulerAngles;
                change = mode == RotateMode.FastBeyond360
                    ? endValue - start
                    : new Vector3(Mathf.DeltaAngle(start.x, endValue.x), Mathf.DeltaAngle(start.y, endValue.y), Mathf.DeltaAngle(start.z, endValue.z));
            }, p => target.rotation = Quaternion.Euler(start + change * p));
        }

        /// <summary>Rotates by the given euler angles on top of whatever else rotates the target: each frame adds the
        /// change since the last frame.</summary>
        public static Tweener DOBlendableRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // In this stub the mode argument is never read, while DOTween passes it to the tween
            // as the rotation mode.
            Vector3 applied = Vector3.zero;
            return Make(target, duration, () => applied = Vector3.zero, p =>
            {
                Vector3 now = byValue * p;
                target.rotation = target.rotation * Quaternion.Euler(now - applied);
                applied = now;
            });
        }

        /// <summary>Moves to endValue in numJumps parabolic hops of the given height, as a sequence.</summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            numJumps = Math.Max(1, numJumps);
            Vector3 start = Vector3.zero;
            Tweener hops = Make(target, duration, () => start = target.position, p =>
            {
                Vector3 pos = Vector3.LerpUnclamped(start, endValue, p);
                float phase = Mathf.Clamp01(p) * numJumps;
                float f = phase - (float)Math.Floor(phase);
                pos.y += jumpPower * 4f * f * (1f - f);
                target.position = Snap(pos, snapping);
            }).SetEase(Ease.Linear);
            return DOTween.Sequence().Append(hops);
        }

        /// <summary>Moves along the waypoints from the current position at constant speed. CatmullRom curves through them
        /// (resolution points per segment); the mode and gizmo colour only matter for orientation and the editor.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            Polyline line = null;
            return Make(target, duration, () => line = new Polyline(target.position, path, pathType, Math.Max(1, resolution)),
                p => target.position = line.At(p));
        }

        sealed class Polyline
        {
            readonly List<Vector3> points = new List<Vector3>();
            readonly List<float> lengths = new List<float>();

            public Polyline(Vector3 from, Vector3[] waypoints, PathType type, int resolution)
            {
                var nodes = new List<Vector3> { from };
                nodes.AddRange(waypoints);
                points.Add(from);
                for (int i = 0; i + 1 < nodes.Count; i++)
                {
                    if (type == PathType.Linear)
                    {
                        points.Add(nodes[i + 1]);
                        continue;
                    }
                    Vector3 p0 = nodes[Math.Max(0, i - 1)], p1 = nodes[i], p2 = nodes[i + 1], p3 = nodes[Math.Min(nodes.Count - 1, i + 2)];
                    for (int s = 1; s <= resolution; s++) points.Add(CatmullRom(p0, p1, p2, p3, (float)s / resolution));
                }
                float total = 0f;
                lengths.Add(0f);
                for (int i = 1; i < points.Count; i++)
                {
                    total += Vector3.Distance(points[i - 1], points[i]);
                    lengths.Add(total);
                }
            }

            static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
            {
                float t2 = t * t, t3 = t2 * t;
                return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
            }

            public Vector3 At(float p)
            {
                float total = lengths[lengths.Count - 1];
                if (points.Count == 1 || total <= 0f) return points[points.Count - 1];
                float d = Mathf.Clamp01(p) * total;
                for (int i = 1; i < points.Count; i++)
                {
                    if (d > lengths[i] && i < points.Count - 1) continue;
                    float seg = lengths[i] - lengths[i - 1];
                    return seg <= 0f ? points[i] : Vector3.LerpUnclamped(points[i - 1], points[i], (d - lengths[i - 1]) / seg);
                }
                return points[points.Count - 1];
            }
        }

        // ---------- RectTransform ----------

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            Vector2 start = Vector2.zero;
            return Make(target, duration, () => start = target.sizeDelta, p => target.sizeDelta = Snap(Vector2.LerpUnclamped(start, endValue, p), snapping));
        }

        // ---------- colours and fills ----------

        static Color WithAlpha(Color c, float a) { return new Color(c.r, c.g, c.b, a); }
        static Color LerpColor(Color a, Color b, float p) { return new Color(Lerp(a.r, b.r, p), Lerp(a.g, b.g, p), Lerp(a.b, b.b, p), Lerp(a.a, b.a, p)); }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float start = 0f;
            return Make(target, duration, () => start = target.color.a, p => target.color = WithAlpha(target.color, Lerp(start, endValue, p)));
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            Color start = Color.white;
            return Make(target, duration, () => start = target.color, p => target.color = LerpColor(start, endValue, p));
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            float start = 0f;
            return Make(target, duration, () => start = target.fillAmount, p => target.fillAmount = Lerp(start, endValue, p));
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            float start = 0f;
            return Make(target, duration, () => start = target.color.a, p => target.color = WithAlpha(target.color, Lerp(start, endValue, p)));
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            float start = 0f;
            return Make(target, duration, () => start = target.color.a, p => target.color = WithAlpha(target.color, Lerp(start, endValue, p)));
        }
    }
}
