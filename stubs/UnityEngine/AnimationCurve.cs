// Stand-in for the Unity engine: the keyframed curve and its keys.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A key of an <see cref="AnimationCurve"/>: a value at a time, with the slopes in and out of it.
    /// </summary>
    public struct Keyframe
    {
        /// <summary>Time of the key.</summary>
        public float time;

        /// <summary>Value at the key.</summary>
        public float value;

        /// <summary>Slope coming into the key.</summary>
        public float inTangent;

        /// <summary>Slope going out of the key.</summary>
        public float outTangent;

        /// <summary>
        /// Builds a flat key.
        /// </summary>
        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }

        /// <summary>
        /// Builds a key with its tangents.
        /// </summary>
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    /// <summary>
    /// A curve through keyframes, evaluated by Hermite interpolation with the keys' tangents and held at
    /// its end values outside its keys.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] _keys;

        /// <summary>
        /// Builds a curve from keys (sorted by time).
        /// </summary>
        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// <summary>
        /// Builds an empty curve.
        /// </summary>
        public AnimationCurve()
        {
            _keys = new Keyframe[0];
        }

        /// <summary>A copy of the keys; setting it replaces them (sorted by time).</summary>
        public Keyframe[] keys
        {
            get { return (Keyframe[])_keys.Clone(); }
            set
            {
                _keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(_keys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        /// <summary>Number of keys.</summary>
        public int length { get { return _keys.Length; } }

        /// <summary>
        /// A straight line from (timeStart, valueStart) to (timeEnd, valueEnd).
        /// </summary>
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        /// <summary>
        /// The curve's value at a time (0 for a curve without keys).
        /// </summary>
        public float Evaluate(float time)
        {
            if (_keys.Length == 0)
            {
                return 0f;
            }
            if (time <= _keys[0].time)
            {
                return _keys[0].value;
            }
            Keyframe last = _keys[_keys.Length - 1];
            if (time >= last.time)
            {
                return last.value;
            }
            int i = 1;
            while (_keys[i].time < time)
            {
                i++;
            }
            Keyframe k0 = _keys[i - 1];
            Keyframe k1 = _keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f)
            {
                return k1.value;
            }
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float t = (time - k0.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }
}
