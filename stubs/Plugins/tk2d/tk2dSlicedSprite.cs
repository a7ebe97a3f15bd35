// Stand-in for the tk2d SDK: the nine-sliced sprite, sized by its dimensions.
using UnityEngine;

/// <summary>
/// A nine-sliced tk2d sprite. Its size is its dimensions rather than the sprite's own size.
/// </summary>
public class tk2dSlicedSprite : tk2dBaseSprite
{
    [SerializeField]
    private Vector2 _dimensions = DefaultSpriteSize;

    #region Properties

    /// <summary>Width and height of the sliced sprite, in sprite units.</summary>
    public Vector2 dimensions
    {
        get { return _dimensions; }
        set { _dimensions = value; }
    }

    #endregion

    #region Methods

    protected override Vector2 GetUnscaledSize()
    {
        return _dimensions;
    }

    #endregion
}
