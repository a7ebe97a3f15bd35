// Stand-in for the Unity engine: the three-component vector.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// A 3D vector or point, with Unity's math.
    /// </summary>
    public struct Vector3 : IEquatable<Vector3>
    {
        /// <summary>X component.</summary>
        public float x;

        /// <summary>Y component.</summary>
        public float y;

        /// <summary>Z component.</summary>
        public float z;

        /// <summary>
        /// Builds a vector from its components.
        /// </summary>
        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Builds a vector with z set to zero.
        /// </summary>
        public Vector3(float x, float y)
        {
            this.x = x;
            this.y = y;
            z = 0f;
        }

        #region Statics

        /// <summary>(0, 0, 0).</summary>
        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }

        /// <summary>(1, 1, 1).</summary>
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }

        /// <summary>(0, 1, 0).</summary>
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }

        /// <summary>(0, -1, 0).</summary>
        public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }

        /// <summary>(-1, 0, 0).</summary>
        public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }

        /// <summary>(1, 0, 0).</summary>
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }

        /// <summary>(0, 0, 1).</summary>
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

        /// <summary>(0, 0, -1).</summary>
        public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

        #endregion

        #region Properties

        /// <summary>Length of the vector.</summary>
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

        /// <summary>Squared length of the vector.</summary>
        public float sqrMagnitude { get { return x * x + y * y + z * z; } }

        /// <summary>This vector with a length of 1 (zero when too short).</summary>
        public Vector3 normalized { get { return Normalize(this); } }

        #endregion

        #region Methods

        /// <summary>
        /// Makes this vector a length of 1, or zero when it is too short.
        /// </summary>
        public void Normalize()
        {
            this = Normalize(this);
        }

        /// <summary>The vector with a length of 1, or zero when it is too short.</summary>
        public static Vector3 Normalize(Vector3 value)
        {
            float m = value.magnitude;
            if (m > 1E-05f)
            {
                return value / m;
            }
            return zero;
        }

        /// <summary>
        /// Sets all three components.
        /// </summary>
        public void Set(float newX, float newY, float newZ)
        {
            x = newX;
            y = newY;
            z = newZ;
        }

        /// <summary>
        /// Multiplies this vector by another component-wise.
        /// </summary>
        public void Scale(Vector3 scale)
        {
            x *= scale.x;
            y *= scale.y;
            z *= scale.z;
        }

        /// <summary>Component-wise product.</summary>
        public static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        /// <summary>Length of a vector.</summary>
        public static float Magnitude(Vector3 a)
        {
            return a.magnitude;
        }

        /// <summary>Dot product.</summary>
        public static float Dot(Vector3 lhs, Vector3 rhs)
        {
            return lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z;
        }

        /// <summary>Cross product.</summary>
        public static Vector3 Cross(Vector3 lhs, Vector3 rhs)
        {
            return new Vector3(lhs.y * rhs.z - lhs.z * rhs.y, lhs.z * rhs.x - lhs.x * rhs.z, lhs.x * rhs.y - lhs.y * rhs.x);
        }

        /// <summary>Unsigned angle in degrees between two vectors.</summary>
        public static float Angle(Vector3 from, Vector3 to)
        {
            return (float)Math.Acos(Mathf.Clamp(Dot(from.normalized, to.normalized), -1f, 1f)) * Mathf.Rad2Deg;
        }

        /// <summary>Distance between two points.</summary>
        public static float Distance(Vector3 a, Vector3 b)
        {
            return (a - b).magnitude;
        }

        /// <summary>Linear interpolation, t clamped to [0, 1].</summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return LerpUnclamped(a, b, Mathf.Clamp01(t));
        }

        /// <summary>Linear interpolation, t not clamped.</summary>
        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        /// <summary>Moves a point towards a target by at most maxDistanceDelta.</summary>
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 d = target - current;
            float m = d.magnitude;
            if (m <= maxDistanceDelta || m == 0f)
            {
                return target;
            }
            return current + d / m * maxDistanceDelta;
        }

        /// <summary>The vector with its length capped at maxLength.</summary>
        public static Vector3 ClampMagnitude(Vector3 vector, float maxLength)
        {
            if (vector.sqrMagnitude > maxLength * maxLength)
            {
                return vector.normalized * maxLength;
            }
            return vector;
        }

        #endregion

        #region Operators

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        public static bool operator ==(Vector3 lhs, Vector3 rhs) { return (lhs - rhs).sqrMagnitude < 9.99999944E-11f; }
        public static bool operator !=(Vector3 lhs, Vector3 rhs) { return !(lhs == rhs); }

        #endregion

        /// <inheritdoc/>
        public bool Equals(Vector3 other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
        }

        /// <inheritdoc/>
        public override bool Equals(object other)
        {
            return other is Vector3 && Equals((Vector3)other);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
        }

        /// <summary>Unity's format: "(x, y, z)" with one decimal.</summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }

        /// <summary>"(x, y, z)" with the given number format.</summary>
        public string ToString(string format)
        {
            return "(" + x.ToString(format, CultureInfo.InvariantCulture) + ", " + y.ToString(format, CultureInfo.InvariantCulture) + ", " + z.ToString(format, CultureInfo.InvariantCulture) + ")";
        }
    }
}
