using UnityEngine;

/// <summary>
/// A GUI button: shrinks a little while pressed and, when released on it, sends Function to
/// Target with SendMessage (to its own parents when no Target is set). The game's input manager
/// sends OnTouch and OnRelease to the object under the pointer.
/// </summary>
public class UIButton : MonoBehaviour, ITouchable
{
    #region Fields

    /// <summary>
    /// The object whose method named Function runs on release.
    /// </summary>
    public GameObject Target;

    /// <summary>
    /// The name of the method to run on Target; empty sends nothing.
    /// </summary>
    public string Function;

    /// <summary>
    /// Scale of the button while it is held, relative to its scale when pressed.
    /// </summary>
    public float PressedScale = 0.9f;

    private bool _isPressed;
    private Vector3 _unpressedScale;

    #endregion

    #region Public Methods

    /// <summary>
    /// Puts the button in its released state, for a screen that sets its buttons up.
    /// </summary>
    public virtual void Initialize()
    {
        Unpress();
    }

    public virtual void OnTouch()
    {
        if (!_isPressed)
        {
            _isPressed = true;
            _unpressedScale = transform.localScale;
            transform.localScale = _unpressedScale * PressedScale;
        }
    }

    public virtual void OnRelease()
    {
        Unpress();
        SendFunction();
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Sends Function to Target, or up the parents of the button when Target is not set.
    /// </summary>
    protected void SendFunction()
    {
        if (string.IsNullOrEmpty(Function))
        {
            return;
        }

        if (Target != null)
        {
            Target.SendMessage(Function);
        }
        else
        {
            SendMessageUpwards(Function, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Called when the button is destroyed (a subclass may use the name OnDestroy for an event).
    /// </summary>
    protected virtual void Destroyed()
    {
    }

    #endregion

    #region Unity Methods

    protected virtual void Update()
    {
        // A release away from the button does not reach OnRelease; the button still springs back.
        if (_isPressed && Input.GetMouseButtonUp(0))
        {
            Unpress();
        }
    }

    private void OnDestroy()
    {
        Destroyed();
    }

    #endregion

    #region Private Methods

    private void Unpress()
    {
        if (_isPressed)
        {
            _isPressed = false;
            transform.localScale = _unpressedScale;
        }
    }

    #endregion
}
