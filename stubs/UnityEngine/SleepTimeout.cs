// Stand-in for the Unity engine: the values of Screen.sleepTimeout.
namespace UnityEngine
{
    /// <summary>
    /// Special values of Screen.sleepTimeout.
    /// </summary>
    public sealed class SleepTimeout
    {
        /// <summary>The screen never dims.</summary>
        public const int NeverSleep = -1;    }
}
