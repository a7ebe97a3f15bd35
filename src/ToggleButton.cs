using UnityEngine;

/// <summary>
/// An on/off switch. A release on it flips CurrentValue and sends Function to Target with the new
/// value (e.g. OnSwitchToggle(bool)), unless it is not interactable. OnObject is shown while on,
/// OffObject while off; DisplaySprite is the sprite that DisplaySpriteAlpha dims.
/// </summary>
public class ToggleButton : MonoBehaviour, ITouchable
{
    #region Fields

    public GameObject Target;
    public string Function;
    public tk2dBaseSprite DisplaySprite;
    public GameObject OnObject;
    public GameObject OffObject;

    private bool _currentValue;
    private bool _isInteractable = true;

    #endregion

    #region Properties

    /// <summary>
    /// The switch's state; setting it changes the look only, Function is sent for the player's
    /// toggles alone.
    /// </summary>
    public bool CurrentValue
    {
        get { return _currentValue; }
        set
        {
            _currentValue = value;
            if (OnObject != null)
            {
                OnObject.SetActive(value);
            }
            if (OffObject != null)
            {
                OffObject.SetActive(!value);
            }
        }
    }

    /// <summary>
    /// Alpha of DisplaySprite, e.g. dimmed while the switch cannot be used.
    /// </summary>
    public float DisplaySpriteAlpha
    {
        get { return DisplaySprite != null ? DisplaySprite.color.a : 1f; }
        set
        {
            if (DisplaySprite == null)
            {
                return;
            }
            Color color = DisplaySprite.color;
            color.a = value;
            DisplaySprite.color = color;
        }
    }

    /// <summary>
    /// False makes touches do nothing.
    /// </summary>
    public bool IsInteractable
    {
        get { return _isInteractable; }
        set { _isInteractable = value; }
    }

    #endregion

    #region ITouchable

    public void OnTouch()
    {
    }

    public void OnRelease()
    {
        if (!_isInteractable)
        {
            return;
        }

        CurrentValue = !CurrentValue;
        if (Target != null && !string.IsNullOrEmpty(Function))
        {
            Target.SendMessage(Function, CurrentValue);
        }
    }

    #endregion
}
