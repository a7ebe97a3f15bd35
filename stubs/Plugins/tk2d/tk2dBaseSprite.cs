// Stand-in for the tk2d SDK: the base of tk2d's sprites, holding colour, scale and the sprite chosen (nothing is drawn).
using UnityEngine;

/// <summary>
/// Base of tk2d's sprites. Holds what the code sets: the sprite collection, the sprite (by id or name), the colour
/// and the scale. Its bounds come from the transform's position and scale, the sprite scale and the sprite size.
/// </summary>
public class tk2dBaseSprite : MonoBehaviour
{
    /// <summary>Size of a sprite in world units at scale one, since there is no art to measure.</summary>
    public static readonly Vector2 DefaultSpriteSize = new Vector2(100f, 100f);

    // Not a serialized field: the collection is an asset in Unity, and a scene field here would get a placeholder child.
    private tk2dSpriteCollectionData _collection;

    [SerializeField]
    private int _spriteId;

    [SerializeField]
    private string _spriteName;

    [SerializeField]
    private Color _color = Color.white;

    [SerializeField]
    private Vector3 _scale = Vector3.one;

    #region Properties

    /// <summary>Name of the sprite shown, or null when none was set by name.</summary>
    public string SpriteName
    {
        get { return _spriteName; }
    }

    /// <summary>Tint of the sprite.</summary>
    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    /// <summary>Scale of the sprite mesh, on top of the transform's scale.</summary>
    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    #endregion

    #region Methods

    /// <summary>Shows the sprite of that name from the current collection.</summary>
    public bool SetSprite(string spriteName)
    {
        _spriteName = spriteName;
        return true;
    }

    /// <summary>Shows the sprite of that id from another collection.</summary>
    public bool SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        _collection = newCollection;
        _spriteId = newSpriteId;
        _spriteName = null;
        return true;
    }

    /// <summary>Shows the sprite of that name from another collection.</summary>
    public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        _collection = newCollection;
        _spriteName = spriteName;
        return true;
    }

    /// <summary>
    /// Bounds of the sprite: centred on the transform's position, sized by the sprite size, the sprite scale and
    /// the transform's scale.
    /// </summary>
    public Bounds GetBounds()
    {
        Vector2 size = GetUnscaledSize();
        Vector3 lossy = transform.lossyScale;
        Vector3 total = new Vector3(
            Mathf.Abs(size.x * _scale.x * lossy.x),
            Mathf.Abs(size.y * _scale.y * lossy.y),
            0f);
        return new Bounds(transform.position, total);
    }

    /// <summary>Size of the sprite before any scale.</summary>
    protected virtual Vector2 GetUnscaledSize()
    {
        return DefaultSpriteSize;
    }

    #endregion
}
