using UnityEngine;

/// <summary>
/// Where an item stands on its island: its local position, and its horizontal scale (negative when
/// the item is mirrored to face the other way).
/// </summary>
public class IslandItemPosition
{
    #region Fields

    public Vector3 Position;
    public float Scale = 1f;

    #endregion

    #region Public Methods

    public IslandItemPosition(Vector3 position, float scale)
    {
        Position = position;
        Scale = scale;
    }

    #endregion
}
