// Stand-in for the Unity engine: the editor's scene-view drawing (nothing is drawn).
namespace UnityEngine
{
    /// <summary>
    /// Scene-view drawing for the editor. Nothing is drawn.
    /// </summary>
    public static class Gizmos
    {
        /// <summary>Draws a texture in the scene view (nothing here).</summary>
        public static void DrawGUITexture(Rect screenRect, Texture texture)
        {
        }
    }
}
