using UnityEngine;

/// <summary>
/// The target over one item of the attacked island; a tap attacks that item.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class AttackButton : MonoBehaviour, ITouchable
{
    #region Fields

    public IslandItemType ItemType;

    private bool _isPressed;

    #endregion

    #region Public Methods

    public void OnTouch()
    {
        _isPressed = true;
    }

    public void OnRelease()
    {
        if (!_isPressed)
        {
            return;
        }
        _isPressed = false;
        AttackButtons.Instance.OnButtonPressed(ItemType);
    }

    #endregion
}
