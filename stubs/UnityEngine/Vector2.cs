// Stand-in for the Unity engine: the two-component vector.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// A 2D vector or point, with Unity's math.
    /// </summary>
    public struct Vector2 : IEquatable<Vector2>
    {
        /// <summary>X component.</summary>
        public float x;

        /// <summary>Y component.</summary>
        public float y;

        /// <summary>
        /// Builds a vector from its components.
        /// </summary>
        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        #region Statics

        /// <summary>(0, 0).</summary>
        public static Vector2 zero { get { return new Vector2(0f, 0f); } }

        /// <summary>(1, 1).</summary>
        public static Vector2 one { get { return new Vector2(1f, 1f); } }

        /// <summary>(0, 1).</summary>
        public static Vector2 up { get { return new Vector2(0f, 1f); } }

        /// <summary>(0, -1).</summary>
        public static Vector2 down { get { return new Vector2(0f, -1f); } }

        /// <summary>(-1, 0).</summary>
        public static Vector2 left { get { return new Vector2(-1f, 0f); } }

        /// <summary>(1, 0).</summary>
        public static Vector2 right { get { return new Vector2(1f, 0f); } }

        #endregion

        #region Properties

        /// <summary>Length of the vector.</summary>
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

        /// <summary>Squared length of the vector.</summary>
        public float sqrMagnitude { get { return x * x + y * y; } }

        /// <summary>This vector with a length of 1 (zero when too short).</summary>
        public Vector2 normalized
        {
            get
            {
                Vector2 v = this;
                v.Normalize();
                return v;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Makes this vector a length of 1, or zero when it is too short.
        /// </summary>
        public void Normalize()
        {
            float m = magnitude;
            if (m > 1E-05f)
            {
                x /= m;
                y /= m;
            }
            else
            {
                x = 0f;
                y = 0f;
            }
        }

        /// <summary>
        /// Sets both components.
        /// </summary>
        public void Set(float newX, float newY)
        {
            x = newX;
            y = newY;
        }

        /// <summary>
        /// Multiplies this vector by another component-wise.
        /// </summary>
        public void Scale(Vector2 scale)
        {
            x *= scale.x;
            y *= scale.y;
        }

        /// <summary>Component-wise product.</summary>
        public static Vector2 Scale(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x * b.x, a.y * b.y);
        }

        /// <summary>Dot product.</summary>
        public static float Dot(Vector2 a, Vector2 b)
        {
            return a.x * b.x + a.y * b.y;
        }

        /// <summary>Unsigned angle in degrees between two vectors.</summary>
        public static float Angle(Vector2 from, Vector2 to)
        {
            return (float)Math.Acos(Mathf.Clamp(Dot(from.normalized, to.normalized), -1f, 1f)) * Mathf.Rad2Deg;
        }

        /// <summary>Distance between two points.</summary>
        public static float Distance(Vector2 a, Vector2 b)
        {
            return (a - b).magnitude;
        }

        /// <summary>Linear interpolation, t clamped to [0, 1].</summary>
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            return LerpUnclamped(a, b, Mathf.Clamp01(t));
        }

        /// <summary>Linear interpolation, t not clamped.</summary>
        public static Vector2 LerpUnclamped(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        /// <summary>Moves a point towards a target by at most maxDistanceDelta.</summary>
        public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
        {
            Vector2 d = target - current;
            float m = d.magnitude;
            if (m <= maxDistanceDelta || m == 0f)
            {
                return target;
            }
            return current + d / m * maxDistanceDelta;
        }

        /// <summary>The vector with its length capped at maxLength.</summary>
        public static Vector2 ClampMagnitude(Vector2 vector, float maxLength)
        {
            if (vector.sqrMagnitude > maxLength * maxLength)
            {
                return vector.normalized * maxLength;
            }
            return vector;
        }

        #endregion

        #region Operators

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
        public static bool operator ==(Vector2 lhs, Vector2 rhs) { return (lhs - rhs).sqrMagnitude < 9.99999944E-11f; }
        public static bool operator !=(Vector2 lhs, Vector2 rhs) { return !(lhs == rhs); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }

        #endregion

        /// <inheritdoc/>
        public bool Equals(Vector2 other)
        {
            return x.Equals(other.x) && y.Equals(other.y);
        }

        /// <inheritdoc/>
        public override bool Equals(object other)
        {
            return other is Vector2 && Equals((Vector2)other);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2);
        }

        /// <summary>Unity's format: "(x, y)" with one decimal.</summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
        }

        /// <summary>"(x, y)" with the given number format.</summary>
        public string ToString(string format)
        {
            return string.Format(CultureInfo.InvariantCulture, "({0}, {1})", x.ToString(format, CultureInfo.InvariantCulture), y.ToString(format, CultureInfo.InvariantCulture));
        }
    }
}
