// Stand-in for the Unity engine: the random number generator.
namespace UnityEngine
{
    /// <summary>
    /// Unity's static random numbers.
    /// </summary>
    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        /// <summary>A random float in [0, 1], both ends included.</summary>
        public static float value
        {
            get { return (float)(_random.Next() / (double)(int.MaxValue - 1)); }
        }

        /// <summary>A random point inside or on a circle of radius 1.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = _random.NextDouble() * 2.0 * System.Math.PI;
                double radius = System.Math.Sqrt(value);
                return new Vector2((float)(System.Math.Cos(angle) * radius), (float)(System.Math.Sin(angle) * radius));
            }
        }

        /// <summary>A random float in [min, max], both ends included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>A random int in [min, max): max is excluded; min when the two are equal.</summary>
        public static int Range(int min, int max)
        {
            if (max > min)
            {
                return _random.Next(min, max);
            }
            if (max == min)
            {
                return min;
            }
            return _random.Next(max + 1, min + 1);
        }
    }
}
