using UnityEngine;

/// <summary>
/// Base of an island item on screen: which item it is, the sprite that shows it, and the sprite
/// names of the items' levels and damage.
/// </summary>
public class ItemContainerBase : MonoBehaviour
{
    #region Types

    /// <summary>
    /// How an item stands on its island: not built yet, built, or damaged by an attack.
    /// </summary>
    public enum ItemState
    {
        Empty,
        Built,
        Damaged
    }

    #endregion

    #region Fields

    public IslandItemType ItemType;
    public tk2dSprite Sprite;

    #endregion

    #region Public Methods

    /// <summary>
    /// The sprite name of an item at a level, e.g. "Ships3", or "Ships3_Damaged" when damaged.
    /// </summary>
    public static string GetItemName(IslandItemType type, int level, bool isDamaged)
    {
        return string.Format("{0}{1}{2}", type, level, isDamaged ? "_Damaged" : string.Empty);
    }

    #endregion
}
