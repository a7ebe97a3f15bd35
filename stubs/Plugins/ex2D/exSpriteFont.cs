// Stand-in for the ex2D SDK: the text sprite, holding its text, colours, outline, alignment and font, and showing its text to the host.
using System.Collections.Generic;
using UnityEngine;
using UnityStandIn;

/// <summary>
/// An ex2D text sprite. Holds what the code sets (text, colours, outline, alignment, font, scale, per-character
/// colours) and tells the host its text. Its bounding rect is worked out from the text with a fixed glyph size.
/// </summary>
public class exSpriteFont : exLayeredSprite, ITextDisplay
{
    /// <summary>Width of one glyph in local units at scale one, since there is no font to measure.</summary>
    public const float GlyphWidth = 20f;

    /// <summary>Height of one line in local units at scale one.</summary>
    public const float LineHeight = 30f;

    /// <summary>Where the text lies around the sprite's origin.</summary>
    public enum TextAlign
    {
        Left,
        Center,
        Right
    }

    [SerializeField]
    private string _text = string.Empty;

    [SerializeField]
    private TextAlign _textAlign = TextAlign.Left;

    [SerializeField]
    private exBitmapFont _fontInfo;

    /// <summary>Colour at the top of the glyphs.</summary>
    public Color topColor = Color.white;

    /// <summary>Colour at the bottom of the glyphs.</summary>
    public Color botColor = Color.white;

    /// <summary>Whether the glyphs get an outline.</summary>
    public bool useOutline;

    /// <summary>Width of the outline.</summary>
    public float outlineWidth = 1f;

    /// <summary>Colour of the outline.</summary>
    public Color outlineColor = Color.black;

    private readonly Dictionary<int, Color> _charColors = new Dictionary<int, Color>();

    #region Properties

    /// <summary>The text shown.</summary>
    public string text
    {
        get { return _text; }
        set { _text = value ?? string.Empty; }
    }

    /// <summary>How the text is aligned.</summary>
    public TextAlign textAlign
    {
        get { return _textAlign; }
        set { _textAlign = value; }
    }

    /// <summary>The font the text uses.</summary>
    public exBitmapFont fontInfo
    {
        get { return _fontInfo; }
        set { _fontInfo = value; }
    }

    /// <summary>
    /// The rect the text takes in local units: the longest line's glyphs across, the lines down, both times the
    /// sprite's scale, placed by the alignment.
    /// </summary>
    public Rect boundingRect
    {
        get
        {
            string[] lines = _text.Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                if (line.Length > longest)
                {
                    longest = line.Length;
                }
            }

            float width = longest * GlyphWidth * Mathf.Abs(scale.x);
            float height = lines.Length * LineHeight * Mathf.Abs(scale.y);
            float x = 0f;
            if (_textAlign == TextAlign.Center)
            {
                x = -width * 0.5f;
            }
            else if (_textAlign == TextAlign.Right)
            {
                x = -width;
            }
            return new Rect(x, -height * 0.5f, width, height);
        }
    }

    /// <summary>The text, as the host's screen listing shows it (none while both colours are faded out to alpha 0).</summary>
    public string DisplayedText
    {
        get { return topColor.a <= 0f && botColor.a <= 0f ? null : _text; }
    }

    #endregion

    #region Methods

    /// <summary>Applies the changes made to the text and its looks (nothing is drawn, so there is nothing to rebuild).</summary>
    public void Commit()
    {
    }

    /// <summary>Gives the character at that index its own colour.</summary>
    public void ColorChar(int index, Color color)
    {
        _charColors[index] = color;
    }

    /// <summary>Takes away the characters' own colours.</summary>
    public void ClearColors()
    {
        _charColors.Clear();
    }

    #endregion
}
