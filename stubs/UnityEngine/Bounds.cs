// Stand-in for the Unity engine: the axis-aligned bounding box.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// An axis-aligned box given by centre and extents.
    /// </summary>
    public struct Bounds : IEquatable<Bounds>
    {
        private Vector3 _center;
        private Vector3 _extents;

        /// <summary>
        /// Builds a box from its centre and full size.
        /// </summary>
        public Bounds(Vector3 center, Vector3 size)
        {
            _center = center;
            _extents = size * 0.5f;
        }

        #region Properties

        /// <summary>Centre of the box.</summary>
        public Vector3 center { get { return _center; } set { _center = value; } }

        /// <summary>Full size of the box.</summary>
        public Vector3 size { get { return _extents * 2f; } set { _extents = value * 0.5f; } }

        /// <summary>Half the size of the box.</summary>
        public Vector3 extents { get { return _extents; } set { _extents = value; } }

        /// <summary>Smallest corner.</summary>
        public Vector3 min { get { return _center - _extents; } set { SetMinMax(value, max); } }

        /// <summary>Largest corner.</summary>
        public Vector3 max { get { return _center + _extents; } set { SetMinMax(min, value); } }

        #endregion

        #region Methods

        /// <summary>Sets the box from its two corners.</summary>
        public void SetMinMax(Vector3 min, Vector3 max)
        {
            _extents = (max - min) * 0.5f;
            _center = min + _extents;
        }

        /// <summary>Grows the box to hold the point.</summary>
        public void Encapsulate(Vector3 point)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            SetMinMax(new Vector3(Math.Min(lo.x, point.x), Math.Min(lo.y, point.y), Math.Min(lo.z, point.z)),
                new Vector3(Math.Max(hi.x, point.x), Math.Max(hi.y, point.y), Math.Max(hi.z, point.z)));
        }

        /// <summary>Grows the box to hold another box.</summary>
        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.min);
            Encapsulate(bounds.max);
        }

        /// <summary>Grows the size by amount along every axis.</summary>
        public void Expand(float amount)
        {
            amount *= 0.5f;
            _extents += new Vector3(amount, amount, amount);
        }

        /// <summary>Grows the size by amount per axis.</summary>
        public void Expand(Vector3 amount)
        {
            _extents += amount * 0.5f;
        }

        /// <summary>Whether the point lies inside or on the box.</summary>
        public bool Contains(Vector3 point)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }

        /// <summary>Whether two boxes touch or overlap.</summary>
        public bool Intersects(Bounds bounds)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            Vector3 olo = bounds.min;
            Vector3 ohi = bounds.max;
            return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
        }

        #endregion

        public static bool operator ==(Bounds lhs, Bounds rhs) { return lhs.center == rhs.center && lhs.extents == rhs.extents; }
        public static bool operator !=(Bounds lhs, Bounds rhs) { return !(lhs == rhs); }

        /// <inheritdoc/>
        public bool Equals(Bounds other)
        {
            return _center.Equals(other._center) && _extents.Equals(other._extents);
        }

        /// <inheritdoc/>
        public override bool Equals(object other)
        {
            return other is Bounds && Equals((Bounds)other);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return _center.GetHashCode() ^ (_extents.GetHashCode() << 2);
        }

        /// <summary>Unity's format.</summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", _center, _extents);
        }
    }
}
