// Stand-in for the Unity engine: the 8-bit-per-channel RGBA colour.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// An RGBA colour with byte components, convertible to and from <see cref="Color"/>.
    /// </summary>
    public struct Color32
    {
        /// <summary>Red component.</summary>
        public byte r;

        /// <summary>Green component.</summary>
        public byte g;

        /// <summary>Blue component.</summary>
        public byte b;

        /// <summary>Alpha component.</summary>
        public byte a;

        /// <summary>
        /// Builds a colour from its components.
        /// </summary>
        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color32(Color c)
        {
            return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }

        private static byte ToByte(float value)
        {
            return (byte)Math.Round(Mathf.Clamp01(value) * 255f);
        }

        /// <summary>Unity's format: "RGBA(r, g, b, a)".</summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0}, {1}, {2}, {3})", r, g, b, a);
        }
    }
}
