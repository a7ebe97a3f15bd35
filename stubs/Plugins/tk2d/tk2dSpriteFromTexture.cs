// Stand-in for the tk2d SDK: a sprite built at run time from a texture.
using UnityEngine;

/// <summary>
/// Builds a sprite from a texture. Holds the texture and the sizing; nothing is drawn, so building does nothing.
/// </summary>
public class tk2dSpriteFromTexture : MonoBehaviour
{
    /// <summary>The texture the sprite shows.</summary>
    public Texture texture;

    /// <summary>How the sprite is sized from the texture.</summary>
    public tk2dSpriteCollectionSize spriteCollectionSize = new tk2dSpriteCollectionSize();

    #region Methods

    /// <summary>Rebuilds the sprite from the current texture (there is no mesh to build here).</summary>
    public void ForceBuild()
    {
    }

    #endregion
}
