using UnityEngine;

/// <summary>
/// One item slot of an island (ship, building, ...): shows the item at its level and damage, its
/// star once built, and the explosion of an attack.
/// </summary>
public class IslandItemContainer : ItemContainerBase
{
    #region Fields

    /// <summary>
    /// Shown over a built item until the island's stars are collected.
    /// </summary>
    public GameObject Star;
    public ParticleSystem Explosion;

    private Vector3 _slotPosition;
    private float _slotScale = 1f;
    private bool _hasSlot;

    #endregion

    #region Properties

    public int Level { get; private set; }

    /// <summary>
    /// The slot's local position as placed in the scene.
    /// </summary>
    public Vector3 SlotPosition
    {
        get
        {
            StoreSlot();
            return _slotPosition;
        }
    }

    /// <summary>
    /// The slot's horizontal scale as placed in the scene; negative for a mirrored item.
    /// </summary>
    public float SlotScale
    {
        get
        {
            StoreSlot();
            return _slotScale;
        }
    }

    public ItemState CurrentState { get; private set; }

    #endregion

    #region Public Methods

    /// <summary>
    /// Shows the item as the server holds it, at the given local position, with the sprites of the
    /// island's level when given. An item of level 0 is not built and hidden.
    /// </summary>
    public void SetItem(IslandItem item, Island.IslandType islandType, IslandItemPosition position, tk2dSpriteCollectionData sprites = null)
    {
        StoreSlot();
        int previousLevel = Level;
        Level = item == null ? 0 : item.Level;
        bool isDamaged = item != null && item.IsDamaged;

        if (Level == 0)
        {
            CurrentState = ItemState.Empty;
        }
        else
        {
            CurrentState = isDamaged ? ItemState.Damaged : ItemState.Built;
        }

        gameObject.SetActive(Level > 0);
        if (position != null)
        {
            transform.localPosition = position.Position;
            Vector3 scale = transform.localScale;
            scale.x = Mathf.Abs(scale.x) * Mathf.Sign(position.Scale);
            transform.localScale = scale;
        }

        if (Level > 0 && Sprite != null)
        {
            if (sprites != null)
            {
                Sprite.SetSprite(sprites, GetItemName(ItemType, Level, isDamaged));
            }
            else
            {
                Sprite.SetSprite(GetItemName(ItemType, Level, isDamaged));
            }
        }

        // A level gained on the player's own island earns a star over the item.
        if (Star != null && islandType == Island.IslandType.MyIsland && Level > previousLevel && previousLevel > 0)
        {
            Star.SetActive(true);
        }
    }

    /// <summary>
    /// Plays the hit of an attack on this item.
    /// </summary>
    public void PlayExplosion()
    {
        if (Explosion != null)
        {
            Explosion.Play(true);
        }
    }

    /// <summary>
    /// Hides the item's star; returns whether one was shown.
    /// </summary>
    public bool CollectStar()
    {
        if (Star == null || !Star.activeSelf)
        {
            return false;
        }

        Star.SetActive(false);
        return true;
    }

    #endregion

    #region Private Methods

    private void StoreSlot()
    {
        if (_hasSlot)
        {
            return;
        }
        _hasSlot = true;
        _slotPosition = transform.localPosition;
        _slotScale = transform.localScale.x;
    }

    #endregion
}
