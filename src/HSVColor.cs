using System;
using UnityEngine;

/// <summary>
/// A hue, saturation and value triple, as a shader's HSV adjustment takes it.
/// </summary>
[Serializable]
public struct HSVColor
{
    #region Fields

    public float h;
    public float s;
    public float v;

    #endregion

    #region Constructors

    public HSVColor(float h, float s, float v)
    {
        this.h = h;
        this.s = s;
        this.v = v;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// (h, s, v, 0): the fourth component, alpha, is left unadjusted.
    /// </summary>
    public Vector4 ToVector4()
    {
        return new Vector4(h, s, v, 0f);
    }

    /// <summary>
    /// Blends each component; t is clamped to 0..1.
    /// </summary>
    public static HSVColor Lerp(HSVColor from, HSVColor to, float t)
    {
        return new HSVColor(Mathf.Lerp(from.h, to.h, t), Mathf.Lerp(from.s, to.s, t), Mathf.Lerp(from.v, to.v, t));
    }

    #endregion
}
