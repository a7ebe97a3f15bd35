// Stand-in for the Unity engine: the quality settings (held, not applied).
namespace UnityEngine
{
    /// <summary>
    /// Rendering quality settings, held as set.
    /// </summary>
    public static class QualitySettings
    {
        /// <summary>Multisample anti-aliasing level (0, 2, 4 or 8).</summary>
        public static int antiAliasing { get; set; }
    }
}
