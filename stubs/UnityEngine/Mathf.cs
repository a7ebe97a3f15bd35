// Stand-in for the Unity engine: the float math helpers.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's float math helpers.
    /// </summary>
    public struct Mathf
    {
        #region Constants

        /// <summary>π.</summary>
        public const float PI = 3.14159274f;

        /// <summary>Positive infinity.</summary>
        public const float Infinity = float.PositiveInfinity;

        /// <summary>Degrees to radians factor.</summary>
        public const float Deg2Rad = 0.0174532924f;

        /// <summary>Radians to degrees factor.</summary>
        public const float Rad2Deg = 57.29578f;

        /// <summary>The smallest positive float.</summary>
        public static readonly float Epsilon = float.Epsilon;

        #endregion

        #region Basic functions

        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Tan(float f) { return (float)Math.Tan(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Exp(float power) { return (float)Math.Exp(power); }
        public static float Log(float f) { return (float)Math.Log(f); }
        public static float Log10(float f) { return (float)Math.Log10(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }

        /// <summary>1 for zero or positive, -1 for negative (as Unity).</summary>
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }

        #endregion

        #region Rounding

        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static float Ceil(float f) { return (float)Math.Ceiling(f); }

        /// <summary>Rounds to the nearest whole number, halves to even (as Unity).</summary>
        public static float Round(float f) { return (float)Math.Round(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

        /// <summary>Rounds to the nearest int, halves to even (as Unity).</summary>
        public static int RoundToInt(float f) { return (int)Math.Round(f); }

        #endregion

        #region Min, max, clamp

        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }

        /// <summary>Smallest of the values (0 when none).</summary>
        public static float Min(params float[] values)
        {
            if (values.Length == 0)
            {
                return 0f;
            }
            float m = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                if (values[i] < m)
                {
                    m = values[i];
                }
            }
            return m;
        }

        /// <summary>Smallest of the values (0 when none).</summary>
        public static int Min(params int[] values)
        {
            if (values.Length == 0)
            {
                return 0;
            }
            int m = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                if (values[i] < m)
                {
                    m = values[i];
                }
            }
            return m;
        }

        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }

        /// <summary>Largest of the values (0 when none).</summary>
        public static float Max(params float[] values)
        {
            if (values.Length == 0)
            {
                return 0f;
            }
            float m = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                if (values[i] > m)
                {
                    m = values[i];
                }
            }
            return m;
        }

        /// <summary>Largest of the values (0 when none).</summary>
        public static int Max(params int[] values)
        {
            if (values.Length == 0)
            {
                return 0;
            }
            int m = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                if (values[i] > m)
                {
                    m = values[i];
                }
            }
            return m;
        }

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
            {
                return min;
            }
            return value > max ? max : value;
        }

        public static int Clamp(int value, int min, int max)
        {
            if (value < min)
            {
                return min;
            }
            return value > max ? max : value;
        }

        public static float Clamp01(float value)
        {
            return Clamp(value, 0f, 1f);
        }

        #endregion

        #region Interpolation

        /// <summary>Linear interpolation, t clamped to [0, 1].</summary>
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

        /// <summary>Where value lies between a and b, clamped to [0, 1].</summary>
        public static float InverseLerp(float a, float b, float value)
        {
            if (a != b)
            {
                return Clamp01((value - a) / (b - a));
            }
            return 0f;
        }

        /// <summary>Smooth Hermite interpolation between from and to.</summary>
        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }

        /// <summary>Moves current towards target by at most maxDelta.</summary>
        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (Math.Abs(target - current) <= maxDelta)
            {
                return target;
            }
            return current + Sign(target - current) * maxDelta;
        }

        /// <summary>Shortest difference between two angles in degrees.</summary>
        public static float DeltaAngle(float current, float target)
        {
            float delta = Repeat(target - current, 360f);
            if (delta > 180f)
            {
                delta -= 360f;
            }
            return delta;
        }

        /// <summary>Loops t so it is never more than length nor less than 0.</summary>
        public static float Repeat(float t, float length)
        {
            return Clamp(t - (float)Math.Floor(t / length) * length, 0f, length);
        }

        #endregion
    }
}
