// Stand-in for the Unity engine: the base of textures (a size only; nothing is drawn).
namespace UnityEngine
{
    /// <summary>
    /// Base class of textures.
    /// </summary>
    public class Texture : Object
    {
        internal Texture()
        {
        }

        /// <summary>Width in pixels.</summary>
        public virtual int width { get { return 0; } }

        /// <summary>Height in pixels.</summary>
        public virtual int height { get { return 0; } }
    }
}
