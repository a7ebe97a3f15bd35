// Stand-in for the Unity engine: the sprite asset (nothing is drawn).
namespace UnityEngine
{
    /// <summary>
    /// A sprite asset.
    /// </summary>
    public sealed class Sprite : Object
    {
        internal Sprite()
        {
        }
    }
}
