// Stand-in for the Unity engine: rotations the Transform needs beyond those of Quaternion.
using System;
using UnityEngine;

namespace UnityStandIn
{
    /// <summary>
    /// Rotation helpers for Transform (look and from-to rotations).
    /// </summary>
    internal static class SpaceMath
    {
        /// <summary>The rotation whose forward is along forward and whose up is as near upwards as it can be.</summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            // A zero forward gives identity here without any log. Unity also gives identity, but
            // logs "Look rotation viewing vector is zero".
            if (forward.sqrMagnitude < 1e-12f)
            {
                return Quaternion.identity;
            }
            Vector3 z = forward.normalized;
            Vector3 x = Vector3.Cross(upwards, z);
            if (x.sqrMagnitude < 1e-12f)
            {
                x = Vector3.Cross(Math.Abs(z.y) < 0.9f ? Vector3.up : Vector3.right, z);
            }
            x = x.normalized;
            Vector3 y = Vector3.Cross(z, x);
            return FromBasis(x, y, z);
        }

        /// <summary>The shortest rotation that turns from into to.</summary>
        public static Quaternion FromToRotation(Vector3 from, Vector3 to)
        {
            Vector3 f = from.normalized;
            Vector3 t = to.normalized;
            float dot = Vector3.Dot(f, t);
            if (dot > 0.999999f)
            {
                return Quaternion.identity;
            }
            if (dot < -0.999999f)
            {
                Vector3 axis = Vector3.Cross(Vector3.right, f);
                if (axis.sqrMagnitude < 1e-6f)
                {
                    axis = Vector3.Cross(Vector3.up, f);
                }
                return Quaternion.AngleAxis(180f, axis);
            }
            Vector3 c = Vector3.Cross(f, t);
            Quaternion q = new Quaternion(c.x, c.y, c.z, 1f + dot);
            float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        private static Quaternion FromBasis(Vector3 x, Vector3 y, Vector3 z)
        {
            float m00 = x.x, m01 = y.x, m02 = z.x;
            float m10 = x.y, m11 = y.y, m12 = z.y;
            float m20 = x.z, m21 = y.z, m22 = z.z;
            float trace = m00 + m11 + m22;
            if (trace > 0f)
            {
                float s = (float)Math.Sqrt(trace + 1f) * 2f;
                return new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
            }
            if (m00 > m11 && m00 > m22)
            {
                float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
                return new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            if (m11 > m22)
            {
                float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
                return new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
            }
            float s2 = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
            return new Quaternion((m02 + m20) / s2, (m12 + m21) / s2, 0.25f * s2, (m10 - m01) / s2);
        }
    }
}
