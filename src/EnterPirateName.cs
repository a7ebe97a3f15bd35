/*
 * Watches the open touch-screen keyboard every frame and cleans its text. It keeps only ASCII
 * letters, digits and whitespace, cuts the result to 10 characters and writes it back into the
 * keyboard. Each change is forwarded to the popup singleton's UpdateName. OnRelease opens the
 * keyboard with the current name, CloseKeyboard hides and drops it, and ResetName empties both
 * name buffers.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class EnterPirateName : MonoBehaviour, ITouchable
{
    private bool _capsLockOn;
    private string _name = string.Empty;
    private string _tempName = string.Empty;
    TouchScreenKeyboard keyboard;

    void Update()
	{
		// No keyboard is open, or the user has finished typing, so there is nothing to read.
		if (keyboard == null || keyboard.done ) {
			return;
		}

        _tempName = keyboard.text;

        // Removes every character outside A-Z, a-z, 0-9 and whitespace; e.g. "Jack! 7" becomes
        // "Jack 7".
        _tempName = Regex.Replace(_tempName, "[^A-Za-z0-9\\s]", string.Empty); 

        if (_tempName.Length > 10)
        {
            _tempName = _tempName.Substring(0, 10);
        }

        // Writes back only when cleaning changed something, so the keyboard shows the cleaned
        // text.
        if (keyboard.text != _tempName)
        {
            keyboard.text = _tempName;
        }

        // The popup is told only when the name actually changes, not on every frame.
        if (_name != _tempName)
        {
            _name = _tempName;
            UpdateName ();
        }
    }
    
    #region ITouchable implementation

    public void OnTouch()
    {
        
    }

	public void OnRelease()
	{
        keyboard = TouchScreenKeyboard.Open(_name, TouchScreenKeyboardType.ASCIICapable, false, false, false, true);
        keyboard.text = _tempName ?? string.Empty;
    }

    public void CloseKeyboard()
    {
		JellySingletonHolder<EnterPirateNamePopup,EnterPirateNamePopup>.Instance.CancelInvoke("OnRelease");
        if( keyboard !=null )
        {
            keyboard.active = false;
            keyboard = null;
        }
	}

    #endregion

	void UpdateName ()
	{
        JellySingletonHolder<EnterPirateNamePopup, EnterPirateNamePopup>.Instance.UpdateName(_name);
	}


    public void ResetName()
    {
        _tempName = string.Empty;
        _name = string.Empty;
    }
}
