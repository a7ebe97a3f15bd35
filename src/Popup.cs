/*
 * Base for popups: Show marks the popup open, optionally saves the input mode and disables input,
 * shows a dark background, sets modal buttons and can schedule an automatic Close. Close reverses
 * those steps using the flags Show recorded. Awake subscribes the subclass's GotCloseEvent to the
 * Android close event and OnDestroy removes it.
 */
using System.Collections;
using UnityEngine;
using PirateKings.Input;

public abstract class Popup : MonoBehaviour
{
    protected tk2dSprite    _sprite;
    /// <summary>
    /// Remembered from Show so Close restores input only if Show disabled it.
    /// </summary>
    protected bool          _disableInput;
    public UIButton CloseButton;

    public bool IsOpen { get; protected set; }

    public bool AffectsGUIBackground = true;
    public DarkBackgrounds.BackgroundType BackgroundType = DarkBackgrounds.BackgroundType.PopupBackground;

    /// <summary>
    /// Saved only when Show disables input.
    /// </summary>
    private InputMode _currentInputType;

    /// <summary>
    /// Subclasses return whether they handled the Android close event.
    /// </summary>
    protected abstract bool GotCloseEvent();

    protected virtual void Update()
    {
        
    }

    protected virtual void Start()
    {
            
    }
    
    protected virtual void Awake()
    {
        _sprite = GetComponent<tk2dSprite>();
        // Subclasses that override Awake must call this base version to get the close subscription
        // and sprite.
        AndroidInputManager.Instance.OnClosePopup += GotCloseEvent;
    }

    protected virtual void SetModals()
    {
        if (CloseButton != null)
            LegacyInputManager.Instance.SetModal(CloseButton.gameObject);
    }

    /// <summary>
    /// A positive showTime schedules Close by name, e.g. 3 closes after three seconds; the default
    /// -1 never auto-closes.
    /// </summary>
    public virtual IEnumerator Show(bool disableInput = false, float showTime = -1)
    {
        _disableInput = disableInput;
        IsOpen = true;

        if (_disableInput)
        {
            _currentInputType = LegacyInputManager.Instance.CurrentInputMode;
            LegacyInputManager.Instance.SetInputMode(InputMode.None, true); // disable all inputs
        }

        if (AffectsGUIBackground)
            DarkBackgrounds.Instance.Show(BackgroundType);
        
        SetModals();

        if (showTime > 0)
            Invoke("Close", showTime);

        yield break;
    }

    // Very basic close, inherit for different functionality
    public virtual void Close()
    {
        // Cancels a pending timed close so a manual close is not followed by a second one.
        CancelInvoke("Close");
        IsOpen = false;

        if (AffectsGUIBackground)
            DarkBackgrounds.Instance.Close(BackgroundType);

        LegacyInputManager.Instance.ClearModal();

        if (_disableInput)
        {
            LegacyInputManager.Instance.SetInputMode(_currentInputType, true); // re-enable input
            LegacyInputManager.Instance.ClearInputLock();
        }
    }

    public virtual void OnDestroy()
    {
        // Null-checked because the input manager may already be gone during teardown.
        if (AndroidInputManager.Instance != null)
            AndroidInputManager.Instance.OnClosePopup -= GotCloseEvent;
    }
}
