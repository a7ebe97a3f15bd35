// Stand-in for the Unity engine: Screen, a landscape phone screen of 960 x 640 pixels.
namespace UnityEngine
{
    /// <summary>A screen resolution.</summary>
    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public int refreshRate { get; set; }
    }

    /// <summary>
    /// The display: a landscape phone screen, 960 x 640 pixels at 160 dpi.
    /// </summary>
    public sealed class Screen
    {
        public static int width
        {
            get { return 960; }
        }

        public static int height
        {
            get { return 640; }
        }

        public static float dpi
        {
            get { return 160f; }
        }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
        }

        /// <summary>Seconds before the screen dims (SleepTimeout values); kept, no effect.</summary>
        public static int sleepTimeout { get; set; } = -2;
    }
}
