using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fades a GUI object in and out: scales the alpha of every tk2d sprite and ex2D text under it
/// (each relative to its own full alpha) over ShowFadeTime or HideFadeTime, and activates the
/// object on a fade in. A new fade stops the running one. A touch on the object is reported
/// through Touched.
/// </summary>
public class GUIFader : MonoBehaviour, ITouchable
{
    #region Events, Properties + Fields

    /// <summary>
    /// Raised when the object is touched (its collider is pressed).
    /// </summary>
    public event Action Touched;

    public float ShowFadeTime = 0.3f;
    public float HideFadeTime = 0.3f;

    /// <summary>
    /// True from a fade in or Show until a fade out or Hide, while the object is active.
    /// </summary>
    public bool IsVisible
    {
        get { return _isVisible && gameObject.activeSelf; }
    }

    /// <summary>
    /// True while a fade runs.
    /// </summary>
    public bool IsFading { get; private set; }

    private bool _isVisible;
    private float _alpha = 1f;
    private int _fadeId;
    private Dictionary<tk2dBaseSprite, float> _spriteAlphas;
    private Dictionary<exSpriteFont, Color> _textAlphas;

    #endregion

    #region Unity Methods

    private void Awake()
    {
        // Awake runs once the object is first active, and an active object is seen.
        _isVisible = true;
        EnsureChildren();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Activates the object and fades it to full alpha, then calls the callback. A hidden object
    /// starts from transparent, a visible one from its current alpha. Run it as a coroutine; a
    /// later fade stops it before its end, and then the callback is not called.
    /// </summary>
    public IEnumerator FadeIn(Action callback = null)
    {
        int fadeId = ++_fadeId;
        bool wasHidden = !IsVisible;

        EnsureChildren();
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        _isVisible = true;

        if (wasHidden)
        {
            SetAlpha(0f);
        }

        IsFading = true;
        float startAlpha = _alpha;
        float duration = ShowFadeTime * (1f - startAlpha);
        float elapsed = 0f;
        while (elapsed < duration)
        {
            yield return null;
            if (fadeId != _fadeId)
            {
                yield break;
            }
            elapsed += Time.deltaTime;
            SetAlpha(Mathf.Lerp(startAlpha, 1f, elapsed / duration));
        }

        SetAlpha(1f);
        IsFading = false;
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Fades the object to transparent from its current alpha, then calls the callback. With
    /// fadeInvincible (fade to invisible) the object is also deactivated at the end. An inactive
    /// object ends the fade at once.
    /// </summary>
    public void FadeOut(Action callback = null, bool fadeInvincible = false)
    {
        int fadeId = ++_fadeId;
        _isVisible = false;
        EnsureChildren();

        if (!gameObject.activeInHierarchy)
        {
            EndFadeOut(callback, fadeInvincible);
            return;
        }

        IsFading = true;
        StartCoroutine(FadeOutRoutine(fadeId, callback, fadeInvincible));
    }

    /// <summary>
    /// Activates the object at full alpha at once, stopping any fade.
    /// </summary>
    public void Show()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        SetVisibleAtOnce(true);
    }

    /// <summary>
    /// Makes the object transparent at once, stopping any fade. It stays active.
    /// </summary>
    public void Hide()
    {
        SetVisibleAtOnce(false);
    }

    /// <summary>
    /// Stops any fade and gives every part its full alpha back.
    /// </summary>
    public void Reset()
    {
        SetVisibleAtOnce(true);
    }

    /// <summary>
    /// Takes in sprites and texts added under the object since the last look: their current
    /// alpha is their full alpha, and they get the fader's current alpha.
    /// </summary>
    public void RefreshChildren()
    {
        if (_spriteAlphas == null)
        {
            _spriteAlphas = new Dictionary<tk2dBaseSprite, float>();
            _textAlphas = new Dictionary<exSpriteFont, Color>();
        }

        foreach (tk2dBaseSprite sprite in GetComponentsInChildren<tk2dBaseSprite>(true))
        {
            if (!_spriteAlphas.ContainsKey(sprite))
            {
                _spriteAlphas[sprite] = sprite.color.a;
                ApplyAlpha(sprite, _spriteAlphas[sprite]);
            }
        }

        foreach (exSpriteFont text in GetComponentsInChildren<exSpriteFont>(true))
        {
            if (!_textAlphas.ContainsKey(text))
            {
                // Full alphas of the top, bottom and outline colors, kept as r, g and b.
                _textAlphas[text] = new Color(text.topColor.a, text.botColor.a, text.outlineColor.a);
                ApplyAlpha(text, _textAlphas[text]);
            }
        }
    }

    #endregion

    #region ITouchable

    public void OnTouch()
    {
        if (Touched != null)
        {
            Touched();
        }
    }

    public void OnRelease()
    {
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Stops any fade and sets every part to full alpha (visible) or transparent at once.
    /// </summary>
    private void SetVisibleAtOnce(bool visible)
    {
        ++_fadeId;
        EnsureChildren();
        _isVisible = visible;
        IsFading = false;
        SetAlpha(visible ? 1f : 0f);
    }

    private IEnumerator FadeOutRoutine(int fadeId, Action callback, bool fadeInvincible)
    {
        float startAlpha = _alpha;
        float duration = HideFadeTime * startAlpha;
        float elapsed = 0f;
        while (elapsed < duration)
        {
            yield return null;
            if (fadeId != _fadeId)
            {
                yield break;
            }
            elapsed += Time.deltaTime;
            SetAlpha(Mathf.Lerp(startAlpha, 0f, elapsed / duration));
        }

        EndFadeOut(callback, fadeInvincible);
    }

    private void EndFadeOut(Action callback, bool fadeInvincible)
    {
        SetAlpha(0f);
        IsFading = false;
        if (fadeInvincible)
        {
            gameObject.SetActive(false);
        }
        if (callback != null)
        {
            callback();
        }
    }

    private void EnsureChildren()
    {
        if (_spriteAlphas == null)
        {
            RefreshChildren();
        }
    }

    private void SetAlpha(float alpha)
    {
        _alpha = alpha;

        foreach (KeyValuePair<tk2dBaseSprite, float> pair in _spriteAlphas)
        {
            if (pair.Key != null)
            {
                ApplyAlpha(pair.Key, pair.Value);
            }
        }

        foreach (KeyValuePair<exSpriteFont, Color> pair in _textAlphas)
        {
            if (pair.Key != null)
            {
                ApplyAlpha(pair.Key, pair.Value);
            }
        }
    }

    private void ApplyAlpha(tk2dBaseSprite sprite, float fullAlpha)
    {
        Color color = sprite.color;
        color.a = fullAlpha * _alpha;
        sprite.color = color;
    }

    private void ApplyAlpha(exSpriteFont text, Color fullAlphas)
    {
        Color top = text.topColor;
        Color bot = text.botColor;
        Color outline = text.outlineColor;
        top.a = fullAlphas.r * _alpha;
        bot.a = fullAlphas.g * _alpha;
        outline.a = fullAlphas.b * _alpha;
        text.topColor = top;
        text.botColor = bot;
        text.outlineColor = outline;
    }

    #endregion
}
