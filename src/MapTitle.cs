/*
 * Changes a title's text, upper-cased, fading out and back in when the title is visible.
 * ChangeText stores the text and callback. UpdateText applies them either at once or from
 * OnFadeOut, after which FadeIn starts. The callback runs once the text is written, before the
 * fade-in begins.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(exSpriteFont))]
[RequireComponent(typeof(GUIFader))]
public class MapTitle : MonoBehaviour
{
    private exSpriteFont _text;
    private GUIFader _fader;
    private bool _isInit;
    private string _currentText;
    private Action _changeTextCallback;

    public void Start()
    {
        Initialize();
    }

    private void Initialize()
    {
        if (_isInit)
        {
            return;
        }

        _isInit = true;
        _text = GetComponent<exSpriteFont>();
        _fader = GetComponent<GUIFader>();
    }

    public void ChangeText(string newText, bool fade = true, Action callback = null)
    {
        Initialize();

        // A later ChangeText replaces the stored callback, so a call made during a fade drops the
        // earlier callback.
        _changeTextCallback = callback;

        newText = newText.ToUpper();
        _currentText = newText;

        // Applied immediately when fading is off, when the object is inactive in the hierarchy
        // (coroutines cannot run) or when the title is already invisible.
        if (!fade || !gameObject.activeInHierarchy || !_fader.IsVisible)
        {
            UpdateText();
            return;
        }

        _fader.FadeOut(OnFadeOut, false);
    }

    public void ResetTransparency()
    {
        _fader.Reset();
    }

    private void OnFadeOut()
    {
        UpdateText();
        StartCoroutine(_fader.FadeIn());
    }

    private void UpdateText()
    {
        _text.text = _currentText;
        if (_changeTextCallback != null)
        {
            _changeTextCallback();
        }
    }
}
