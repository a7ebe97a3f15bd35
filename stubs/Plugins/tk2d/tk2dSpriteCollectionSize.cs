// Stand-in for the tk2d SDK: how a sprite built from a texture is sized.
/// <summary>
/// How the size of a sprite built at run time is worked out.
/// </summary>
[System.Serializable]
public class tk2dSpriteCollectionSize
{
    /// <summary>Ways of sizing a sprite.</summary>
    public enum Type
    {
        Explicit,
        PixelsPerMeter
    }

    /// <summary>The way the sprite is sized.</summary>
    public Type type = Type.Explicit;

    /// <summary>Texture pixels per world unit, for <see cref="Type.PixelsPerMeter"/>.</summary>
    public float pixelsPerMeter = 100f;
}
