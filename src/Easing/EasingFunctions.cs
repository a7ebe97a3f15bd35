using UnityEngine;

namespace Easing
{
    /// <summary>
    /// The ease curves behind EaseType: picks the function for an ease and evaluates it.
    /// </summary>
    public static class EasingFunctions
    {
        #region Constants

        /// <summary>
        /// The curve is read from these bits and the direction from EaseType.InOut, so the two must
        /// not share bits.
        /// </summary>
        private const int CURVE_MASK = 0xFF;
        /// <summary>
        /// With this value, EaseOutBack peaks about 10% past the end before settling.
        /// </summary>
        private const float BACK_OVERSHOOT = 1.70158f;
        private const float BACK_INOUT_OVERSHOOT = BACK_OVERSHOOT * 1.525f;

        #endregion

        #region Public Methods

        /// <summary>
        /// Gives the function of the ease, e.g. EaseType.EaseOutBack gives a function that
        /// overshoots the end a little before settling on it.
        /// </summary>
        public static void GetEasingFunction(EaseType easeType, out EasingFunction function)
        {
            EaseType curve = (EaseType)((int)easeType & CURVE_MASK);
            EaseType direction = easeType & EaseType.InOut;

            if (curve == EaseType.Linear && direction == 0)
            {
                function = Linear;
                return;
            }

            // A direction alone eases quadratically, a curve alone eases out.
            if (curve == EaseType.Linear)
            {
                curve = EaseType.Quad;
            }
            if (direction == 0)
            {
                direction = EaseType.Out;
            }

            System.Func<float, float> easeIn = GetEaseIn(curve);
            System.Func<float, float> easeOut = GetEaseOut(curve);
            System.Func<float, float> progress;
            if (direction == EaseType.In)
            {
                progress = easeIn;
            }
            else if (direction == EaseType.Out)
            {
                progress = easeOut;
            }
            else if (curve == EaseType.Back)
            {
                progress = InOutBack;
            }
            else
            {
                // First half eases in over half the way, second half eases out over the rest.
                progress = t => t < 0.5f ? easeIn(t * 2f) * 0.5f : 0.5f + easeOut(t * 2f - 1f) * 0.5f;
            }

            // value is not clamped. EaseOutQuad from 0 to 10 at value 0.5 gives 10 × (1 − 0.5²) =
            // 7.5.
            function = (start, end, value) => start + (end - start) * progress(value);
        }

        #endregion

        #region Private Methods

        private static float Linear(float start, float end, float value)
        {
            return start + (end - start) * value;
        }

        private static System.Func<float, float> GetEaseIn(EaseType curve)
        {
            switch (curve)
            {
                case EaseType.Quad: return t => t * t;
                case EaseType.Cubic: return t => t * t * t;
                case EaseType.Quart: return t => t * t * t * t;
                case EaseType.Quint: return t => t * t * t * t * t;
                // Returns exactly 0 at the start, since 2^(−10) alone is not zero.
                case EaseType.Expo: return t => t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
                // Max keeps Sqrt from giving NaN when t lies outside [−1, 1].
                case EaseType.Circular: return t => 1f - (float)System.Math.Sqrt(System.Math.Max(0f, 1f - t * t));
                case EaseType.Back: return t => t * t * ((BACK_OVERSHOOT + 1f) * t - BACK_OVERSHOOT);
                case EaseType.Elastic: return t => 1f - OutElastic(1f - t);
                case EaseType.Bounce: return t => 1f - OutBounce(1f - t);
                default: return t => t;
            }
        }

        private static System.Func<float, float> GetEaseOut(EaseType curve)
        {
            switch (curve)
            {
                case EaseType.Elastic: return OutElastic;
                case EaseType.Bounce: return OutBounce;
                default:
                    System.Func<float, float> easeIn = GetEaseIn(curve);
                    // Mirrored: out(t) = 1 − in(1 − t), so Quad out at 0.25 gives 1 − 0.75² =
                    // 0.4375.
                    return t => 1f - easeIn(1f - t);
            }
        }

        private static float OutElastic(float t)
        {
            if (t <= 0f) return 0f;
            // Pins the end to exactly 1; the formula alone misses it by a little.
            if (t >= 1f) return 1f;
            const float period = 0.3f;
            return Mathf.Pow(2f, -10f * t) * (float)System.Math.Sin((t - period / 4f) * (2f * System.Math.PI) / period) + 1f;
        }

        private static float OutBounce(float t)
        {
            // Four parabolas with 7.5625 = 2.75²: the first reaches 1 at t = 1/2.75, and the later
            // ones dip to 0.75, 0.9375 and 0.984375 between bounces.
            if (t < 1f / 2.75f)
            {
                return 7.5625f * t * t;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }

        private static float InOutBack(float t)
        {
            const float s = BACK_INOUT_OVERSHOOT;
            // Scales t to [0, 2]: the first half eases in, and the second is shifted by −2 and
            // eases out to 1.
            t *= 2f;
            if (t < 1f)
            {
                return 0.5f * (t * t * ((s + 1f) * t - s));
            }
            t -= 2f;
            return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
        }

        #endregion
    }
}
