// Stand-in for the Unity engine: the floating-point RGBA colour.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// An RGBA colour with components in [0, 1], with Unity's math.
    /// </summary>
    public struct Color : IEquatable<Color>
    {
        /// <summary>Red component.</summary>
        public float r;

        /// <summary>Green component.</summary>
        public float g;

        /// <summary>Blue component.</summary>
        public float b;

        /// <summary>Alpha component.</summary>
        public float a;

        /// <summary>
        /// Builds a colour from its components.
        /// </summary>
        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        /// <summary>
        /// Builds an opaque colour.
        /// </summary>
        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1f;
        }

        #region Statics

        /// <summary>(1, 0, 0, 1).</summary>
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }

        /// <summary>(0, 1, 0, 1).</summary>
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }

        /// <summary>(0, 0, 1, 1).</summary>
        public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }

        /// <summary>(1, 1, 1, 1).</summary>
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }

        /// <summary>(0, 0, 0, 1).</summary>
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }

        /// <summary>Unity's yellow (1, 0.92, 0.016, 1).</summary>
        public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }

        /// <summary>(0, 1, 1, 1).</summary>
        public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }

        /// <summary>(0.5, 0.5, 0.5, 1).</summary>
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }

        /// <summary>(0.5, 0.5, 0.5, 1).</summary>
        public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }

        /// <summary>(0, 0, 0, 0).</summary>
        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

        #endregion

        #region Methods

        /// <summary>Linear interpolation, t clamped to [0, 1].</summary>
        public static Color Lerp(Color a, Color b, float t)
        {
            return LerpUnclamped(a, b, Mathf.Clamp01(t));
        }

        /// <summary>Linear interpolation, t not clamped.</summary>
        public static Color LerpUnclamped(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        #endregion

        #region Operators

        public static Color operator +(Color a, Color b) { return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }
        public static Color operator -(Color a, Color b) { return new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a); }
        public static Color operator *(Color a, Color b) { return new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a); }
        public static Color operator *(Color a, float d) { return new Color(a.r * d, a.g * d, a.b * d, a.a * d); }
        public static Color operator *(float d, Color a) { return new Color(a.r * d, a.g * d, a.b * d, a.a * d); }
        public static Color operator /(Color a, float d) { return new Color(a.r / d, a.g / d, a.b / d, a.a / d); }
        public static bool operator ==(Color lhs, Color rhs) { return (Vector4)lhs == (Vector4)rhs; }
        public static bool operator !=(Color lhs, Color rhs) { return !(lhs == rhs); }
        public static implicit operator Vector4(Color c) { return new Vector4(c.r, c.g, c.b, c.a); }
        public static implicit operator Color(Vector4 v) { return new Color(v.x, v.y, v.z, v.w); }

        #endregion

        /// <inheritdoc/>
        public bool Equals(Color other)
        {
            return r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a);
        }

        /// <inheritdoc/>
        public override bool Equals(object other)
        {
            return other is Color && Equals((Color)other);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return ((Vector4)this).GetHashCode();
        }

        /// <summary>Unity's format: "RGBA(r, g, b, a)" with three decimals.</summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }
}
