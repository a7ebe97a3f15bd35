// Stand-in for the Unity engine: Caching, the asset bundle cache (always empty here).
namespace UnityEngine
{
    /// <summary>The cache of downloaded asset bundles. The stand-in keeps none.</summary>
    public sealed class Caching
    {
        /// <summary>Seconds an unused bundle stays cached.</summary>
        public static int expirationDelay { get; set; } = 12960000;

        public static bool CleanCache()
        {
            return true;
        }
    }
}
