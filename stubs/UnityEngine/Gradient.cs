// Stand-in for the Unity engine: the colour gradient and its keys.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A colour key of a <see cref="Gradient"/>.
    /// </summary>
    public struct GradientColorKey
    {
        /// <summary>Colour of the key (its alpha is not used).</summary>
        public Color color;

        /// <summary>Place of the key in [0, 1].</summary>
        public float time;

        /// <summary>
        /// Builds a colour key.
        /// </summary>
        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    /// <summary>
    /// An alpha key of a <see cref="Gradient"/>.
    /// </summary>
    public struct GradientAlphaKey
    {
        /// <summary>Alpha of the key.</summary>
        public float alpha;

        /// <summary>Place of the key in [0, 1].</summary>
        public float time;

        /// <summary>
        /// Builds an alpha key.
        /// </summary>
        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    /// <summary>
    /// A gradient of colour and alpha keys, blended linearly (Unity's default: white to white, opaque).
    /// </summary>
    [Serializable]
    public class Gradient
    {
        private GradientColorKey[] _colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] _alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>The colour keys, sorted by time.</summary>
        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])_colorKeys.Clone(); }
            set { SetKeys(value, _alphaKeys); }
        }

        /// <summary>The alpha keys, sorted by time.</summary>
        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])_alphaKeys.Clone(); }
            set { SetKeys(_colorKeys, value); }
        }

        /// <summary>
        /// Replaces the colour and alpha keys.
        /// </summary>
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            _colorKeys = (GradientColorKey[])(colorKeys ?? new GradientColorKey[0]).Clone();
            _alphaKeys = (GradientAlphaKey[])(alphaKeys ?? new GradientAlphaKey[0]).Clone();
            Array.Sort(_colorKeys, (a, b) => a.time.CompareTo(b.time));
            Array.Sort(_alphaKeys, (a, b) => a.time.CompareTo(b.time));
        }

        /// <summary>
        /// The colour at a time in [0, 1].
        /// </summary>
        public Color Evaluate(float time)
        {
            Color c = EvaluateColor(time);
            c.a = EvaluateAlpha(time);
            return c;
        }

        private Color EvaluateColor(float time)
        {
            if (_colorKeys.Length == 0)
            {
                return Color.white;
            }
            if (time <= _colorKeys[0].time)
            {
                return _colorKeys[0].color;
            }
            for (int i = 1; i < _colorKeys.Length; i++)
            {
                if (time <= _colorKeys[i].time)
                {
                    GradientColorKey k0 = _colorKeys[i - 1];
                    GradientColorKey k1 = _colorKeys[i];
                    float span = k1.time - k0.time;
                    return Color.Lerp(k0.color, k1.color, span > 0f ? (time - k0.time) / span : 1f);
                }
            }
            return _colorKeys[_colorKeys.Length - 1].color;
        }

        private float EvaluateAlpha(float time)
        {
            if (_alphaKeys.Length == 0)
            {
                return 1f;
            }
            if (time <= _alphaKeys[0].time)
            {
                return _alphaKeys[0].alpha;
            }
            for (int i = 1; i < _alphaKeys.Length; i++)
            {
                if (time <= _alphaKeys[i].time)
                {
                    GradientAlphaKey k0 = _alphaKeys[i - 1];
                    GradientAlphaKey k1 = _alphaKeys[i];
                    float span = k1.time - k0.time;
                    return Mathf.Lerp(k0.alpha, k1.alpha, span > 0f ? (time - k0.time) / span : 1f);
                }
            }
            return _alphaKeys[_alphaKeys.Length - 1].alpha;
        }
    }
}
