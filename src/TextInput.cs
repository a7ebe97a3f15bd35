/*
 * A tappable text field that edits through the shared TouchKeyboardManager. A release on the field
 * opens the keyboard with the current value and the character limit. The manager then reports
 * edits back through OnInputChanged, which stores the value and raises OnValueChange. Update
 * redraws the text each frame with a placeholder and a blinking cursor, and closes the keyboard on
 * a mouse-up elsewhere while this field is the target.
 */
using UnityEngine;
using System;

public class TextInput : MonoBehaviour, ITouchable, ITouchKeyboardTarget
{
    public event Action<string> OnValueChange;
    
    [SerializeField] private exSpriteFont _displayText;
    [SerializeField] private GameObject _placeHolder;
    [SerializeField] private string DefaultValue = string.Empty;
    [Tooltip("Max limit of the input length, -1 means unlimited")]
    [SerializeField] private int MaxCharacters = -1;
    [SerializeField] private string _cursorChar = "|";
    [SerializeField] private float _cursorBlinkFreq = 0.8f;

    private float _cursorTimer;
    private bool _cursorVisible;
    private string _currentValue = string.Empty;
    private bool _isClicked;

    #region Properties

    /// <summary>
    /// Focus means the keyboard manager's current target is this exact instance.
    /// </summary>
    public bool IsFocused
    {
        get { return JellySingletonHolder<TouchKeyboardManager, TouchKeyboardManager>.Instance.Target == this; }
    }

    public string Text
    {
        get { return _currentValue; }
    }

    #endregion

    /// <summary>
    /// The default value goes through OnInputChanged, so OnValueChange fires with it as well.
    /// </summary>
    void Awake()
    {
        _currentValue = DefaultValue;
        OnInputChanged(_currentValue);
    }

    private void SetValue(string text)
    {
        _currentValue = text;
        if (OnValueChange != null)
        {
            OnValueChange(text);
        }
    }

    /// <summary>
    /// The placeholder shows only while the field is unfocused and empty. The cursor is added to
    /// the shown string and not to the value. The font is rewritten and committed only when the
    /// string differs from what it already shows.
    /// </summary>
    private void ManageTextDisplay()
    {
        string outputText = Text;

        if (_placeHolder != null)
        {
            _placeHolder.SetActive(!IsFocused && string.IsNullOrEmpty(outputText));
        }

        if (_cursorVisible)
        {
            outputText += _cursorChar;
        }

        if (outputText != _displayText.text)
        {
            _displayText.text = outputText;
            _displayText.Commit();
        }
    }

    public void Clear()
    {
        SetValue(string.Empty);
    }

    public void OnInputChanged(string text)
    {
        SetValue(text);
    }

    public void OnTouch()
    {
    }

    /// <summary>
    /// Only sets a flag; Update acts on it at the next left-button release.
    /// </summary>
    public void OnRelease()
    {
        _isClicked = true;
    }

    public void Update()
    {
        ManageTextDisplay();

        // A release that follows a touch on this field opens the keyboard, even if it is already
        // focused. Any other release closes the keyboard, but only while this field is the target.
        if (Input.GetMouseButtonUp(0))
        {
            if (_isClicked)
            {
                JellySingletonHolder<TouchKeyboardManager, TouchKeyboardManager>.Instance.Open(this, _currentValue, string.Empty, MaxCharacters);
                _isClicked = false;
            }
            else
            {
                if (IsFocused)
                {
                    JellySingletonHolder<TouchKeyboardManager, TouchKeyboardManager>.Instance.Close();
                }
            }
        }

        // The timer counts down and, at zero or below, reloads with _cursorBlinkFreq and toggles
        // the cursor. With 0.8 the cursor flips every 0.8 s, and it shows on the first focused
        // frame because the timer starts at 0.
        if (IsFocused)
        {
            _cursorTimer -= Time.deltaTime;
            if (_cursorTimer <= 0f)
            {
                _cursorTimer = _cursorBlinkFreq;
                _cursorVisible = !_cursorVisible;
            }
        }
        else
        {
            _cursorTimer = 0;
            _cursorVisible = false;
        }
    }
}
