// Stand-in for DOTween (DG.Tweening): the DOTween entry points (sequences and generic value tweens), the getter and setter
// delegates, and the option enums of the shortcuts. Namespaces as DOTween has them.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public enum RotateMode { Fast, FastBeyond360 }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Full3D, TopDown2D }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return Started(new Sequence());
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float start = 0f;
            return Started(new Tweener(null, duration, () => start = getter(), p => setter(start + (endValue - start) * p)));
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            int start = 0;
            return Started(new Tweener(null, duration, () => start = getter(), p => setter((int)Math.Round(start + (endValue - start) * p))));
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            Vector2 start = Vector2.zero;
            return Started(new Tweener(null, duration, () => start = getter(), p => setter(Vector2.LerpUnclamped(start, endValue, p))));
        }

        /// <summary>A virtual tween: calls the setter with a float going from startValue to endValue.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return Started(new Tweener(null, duration, () => { }, p => setter(startValue + (endValue - startValue) * p)));
        }

        internal static T Started<T>(T t) where T : Tween
        {
            TweenManager.Add(t);
            return t;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    // The plugin options namespace: the project only names it in a using line.
    internal static class OptionsNamespace { }
}
