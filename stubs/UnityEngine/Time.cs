// Stand-in for the Unity engine: Time, the clock the frame loop advances.
namespace UnityEngine
{
    /// <summary>
    /// The game clock, advanced by the frame loop (UnityStandIn.Engine.Frame).
    /// </summary>
    public sealed class Time
    {
        internal static float _time;
        internal static float _deltaTime;
        internal static float _unscaledDeltaTime;
        internal static float _unscaledTime;
        internal static int _frameCount;
        private static float _timeScale = 1f;

        /// <summary>Scaled seconds since the start, at the beginning of this frame.</summary>
        public static float time
        {
            get { return _time; }
        }

        /// <summary>Scaled seconds the last frame took.</summary>
        public static float deltaTime
        {
            get { return _deltaTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return _unscaledDeltaTime; }
        }

        public static float unscaledTime
        {
            get { return _unscaledTime; }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        /// <summary>Seconds since the start, unscaled (the loop's own clock).</summary>
        public static float realtimeSinceStartup
        {
            get { return _unscaledTime; }
        }

        public static int frameCount
        {
            get { return _frameCount; }
        }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float seconds)
        {
            _frameCount++;
            _unscaledDeltaTime = seconds;
            _deltaTime = seconds * _timeScale;
            _unscaledTime += seconds;
            _time += _deltaTime;
        }

        internal static void Reset()
        {
            _time = 0f;
            _deltaTime = 0f;
            _unscaledDeltaTime = 0f;
            _unscaledTime = 0f;
            _frameCount = 0;
            _timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
