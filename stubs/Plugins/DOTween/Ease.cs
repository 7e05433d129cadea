// Stand-in for DOTween (DG.Tweening): the ease types the project uses, as easing functions of the normalised time.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        OutQuad,
        InOutQuad,
        OutCubic,
        InQuart,
        OutQuart,
        InOutQuart,
        InFlash,
        OutFlash,
    }

    internal static class Easing
    {
        const int Flashes = 2;

        /// <summary>The eased progress (0 at t = 0, 1 at t = 1) at normalised time t.</summary>
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.OutCubic: return 1f - Pow(1f - t, 3);
                case Ease.InQuart: return Pow(t, 4);
                case Ease.OutQuart: return 1f - Pow(1f - t, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8f * Pow(t, 4) : 1f - 8f * Pow(1f - t, 4);
                case Ease.InFlash: return Flash(t * t, t);
                case Ease.OutFlash: return Flash(1f - (1f - t) * (1f - t), t);
                default: return t;
            }
        }

        static float Pow(float v, int n)
        {
            float r = 1f;
            for (int i = 0; i < n; i++) r *= v;
            return r;
        }

        // an envelope that dips to half its value twice on the way, as a flashing light does
        static float Flash(float envelope, float t)
        {
            return envelope * (1f - 0.5f * Math.Abs((float)Math.Sin(Flashes * Math.PI * t)));
        }
    }
}
