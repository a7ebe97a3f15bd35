// Stand-in for the ex2D SDK: the base of ex2D's sprites, holding their scale (nothing is drawn).
using UnityEngine;

/// <summary>
/// Base of ex2D's sprites: holds the sprite's own scale, on top of the transform's.
/// </summary>
public class exSpriteBase : MonoBehaviour
{
    [SerializeField]
    private Vector2 _scale = Vector2.one;

    #region Properties

    /// <summary>Scale of the sprite, on top of the transform's scale.</summary>
    public Vector2 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    #endregion
}
