// Stand-in for DOTween (Demigiant): ease types, rotate modes and the easing formulas.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        /// <summary>Not set: the default ease (OutQuad) is used.</summary>
        Unset,
        Linear,
        InOutSine,
        OutCubic,
        OutQuart,
        InQuint,
        InCirc,
        InBack,
        OutBack,
        InOutBack
    }

    public enum RotateMode
    {
        /// <summary>Shortest way to the end rotation, never beyond 360 degrees.</summary>
        Fast
    }

    internal static class Easing
    {
        private const float Overshoot = 1.70158f;

        /// <summary>Eased position for a linear time fraction t in 0..1 (Robert Penner's formulas).</summary>
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InOutSine:
                    return -(float)(Math.Cos(Math.PI * t) - 1) / 2f;
                case Ease.OutCubic:
                    return 1f - Pow(1f - t, 3);
                case Ease.OutQuart:
                    return 1f - Pow(1f - t, 4);
                case Ease.InQuint:
                    return Pow(t, 5);
                case Ease.InCirc:
                    return 1f - (float)Math.Sqrt(1f - t * t);
                case Ease.InBack:
                    return (Overshoot + 1f) * t * t * t - Overshoot * t * t;
                case Ease.OutBack:
                    return 1f + (Overshoot + 1f) * Pow(t - 1f, 3) + Overshoot * Pow(t - 1f, 2);
                case Ease.InOutBack:
                {
                    const float s = Overshoot * 1.525f;
                    return t < 0.5f
                        ? Pow(2f * t, 2) * ((s + 1f) * 2f * t - s) / 2f
                        : (Pow(2f * t - 2f, 2) * ((s + 1f) * (2f * t - 2f) + s) + 2f) / 2f;
                }
                default:
                    return 1f - (1f - t) * (1f - t);
            }
        }

        private static float Pow(float v, int p) => (float)Math.Pow(v, p);
    }
}
