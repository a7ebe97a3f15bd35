/*
 * Opens the on-screen keyboard when touched and, each frame while a keyboard exists, caps the code
 * at six characters and shows it upper-cased, so typing abc1234 displays ABC123.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class PromoCode : MonoBehaviour, ITouchable
{
    public exSpriteFont PromoText;
    private TouchScreenKeyboard keyboard;
    private string _promoCode = string.Empty;

    public void OnTouch()
    {
        keyboard = TouchScreenKeyboard.Open(_promoCode, TouchScreenKeyboardType.ASCIICapable, false, false, false, true);
    }

    private void Update()
    {
        if (keyboard == null)
            return;

        _promoCode = keyboard.text;
        if (_promoCode.Length > 6)
            _promoCode = _promoCode.Substring(0, 6);
        
        keyboard.text = _promoCode;
        PromoText.text = _promoCode.ToUpper();
        PromoText.Commit();
    }

    public void OnRelease()
    {
    }
}
