using UnityEngine;

/// <summary>
/// A UIButton whose look changes at run time: its label text, its colour (a tint of its
/// background sprite), and the scales of label and button.
/// </summary>
public class DynamicButton : UIButton
{
    #region Nested Types

    public enum ButtonColor
    {
        Blue,
        BlueFacebook,
        BlueLight,
        BlueSmall,
        Green,
        Grey,
        LightBrownSmall,
        Red,
        Yellow,
    }

    #endregion

    #region Fields

    public exSpriteFont Text;
    public tk2dBaseSprite Background;

    private bool _isInitialized;
    private Vector2 _defaultTextScale;
    private Vector3 _defaultButtonScale;

    #endregion

    #region Public Methods

    /// <summary>
    /// Puts the button in its released state and, the first time, remembers the label and button
    /// scales that ChangeVisual goes back to.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        if (_isInitialized)
        {
            return;
        }
        _isInitialized = true;
        _defaultTextScale = Text != null ? Text.scale : Vector2.one;
        _defaultButtonScale = transform.localScale;
    }

    public void ChangeVisual(string text)
    {
        SetText(text);
    }

    public void ChangeVisual(ButtonColor color)
    {
        SetColor(color);
    }

    /// <summary>
    /// Sets label and colour. The label and button go back to their first scales, or take the
    /// given ones; with keepScale they keep their current scales unless given new ones.
    /// </summary>
    public void ChangeVisual(string text, ButtonColor color, bool keepScale = false, Vector2? textScale = null, Vector3? buttonScale = null)
    {
        Initialize();
        SetText(text);
        SetColor(color);

        if (Text != null && (textScale.HasValue || !keepScale))
        {
            Text.scale = textScale.HasValue ? textScale.Value : _defaultTextScale;
        }
        if (buttonScale.HasValue || !keepScale)
        {
            transform.localScale = buttonScale.HasValue ? buttonScale.Value : _defaultButtonScale;
        }
    }

    #endregion

    #region Private Methods

    private void SetText(string text)
    {
        if (Text == null)
        {
            return;
        }
        Text.text = text;
        Text.Commit();
    }

    private void SetColor(ButtonColor color)
    {
        if (Background == null)
        {
            return;
        }

        // The tint replaces the colour but keeps the alpha, which a fader may be driving.
        Color tint = GetTint(color);
        tint.a = Background.color.a;
        Background.color = tint;
    }

    private static Color GetTint(ButtonColor color)
    {
        switch (color)
        {
            case ButtonColor.BlueFacebook: return new Color(0.23f, 0.35f, 0.6f);
            case ButtonColor.BlueLight: return new Color(0.45f, 0.75f, 1f);
            case ButtonColor.Green: return new Color(0.25f, 0.75f, 0.2f);
            case ButtonColor.Grey: return new Color(0.5f, 0.5f, 0.5f);
            case ButtonColor.LightBrownSmall: return new Color(0.8f, 0.65f, 0.45f);
            case ButtonColor.Red: return new Color(0.85f, 0.15f, 0.15f);
            case ButtonColor.Yellow: return new Color(1f, 0.85f, 0.1f);
            default: return new Color(0.2f, 0.45f, 0.9f);
        }
    }

    #endregion
}
