// Stand-in for the Unity engine: the 2D rectangle.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// A 2D rectangle given by position and size.
    /// </summary>
    public struct Rect : IEquatable<Rect>
    {
        private float _x;
        private float _y;
        private float _width;
        private float _height;

        /// <summary>
        /// Builds a rectangle from its corner and size.
        /// </summary>
        public Rect(float x, float y, float width, float height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        #region Properties

        /// <summary>Left edge.</summary>
        public float x { get { return _x; } set { _x = value; } }

        /// <summary>Bottom edge.</summary>
        public float y { get { return _y; } set { _y = value; } }

        /// <summary>Width.</summary>
        public float width { get { return _width; } set { _width = value; } }

        /// <summary>Height.</summary>
        public float height { get { return _height; } set { _height = value; } }

        /// <summary>Centre point; setting it moves the rectangle.</summary>
        public Vector2 center
        {
            get { return new Vector2(_x + _width / 2f, _y + _height / 2f); }
            set { _x = value.x - _width / 2f; _y = value.y - _height / 2f; }
        }

        /// <summary>Smallest x; setting it keeps xMax.</summary>
        public float xMin
        {
            get { return Math.Min(_x, _x + _width); }
            set { float max = xMax; _x = value; _width = max - _x; }
        }

        /// <summary>Largest x; setting it keeps xMin.</summary>
        public float xMax
        {
            get { return Math.Max(_x, _x + _width); }
            set { _width = value - _x; }
        }

        /// <summary>Smallest y; setting it keeps yMax.</summary>
        public float yMin
        {
            get { return Math.Min(_y, _y + _height); }
            set { float max = yMax; _y = value; _height = max - _y; }
        }

        /// <summary>Largest y; setting it keeps yMin.</summary>
        public float yMax
        {
            get { return Math.Max(_y, _y + _height); }
            set { _height = value - _y; }
        }

        #endregion

        /// <summary>Whether the point lies inside (edges at the max side excluded).</summary>
        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        /// <summary>Whether the point's x and y lie inside.</summary>
        public bool Contains(Vector3 point)
        {
            return Contains(new Vector2(point.x, point.y));
        }

        public static bool operator ==(Rect lhs, Rect rhs) { return lhs.Equals(rhs); }
        public static bool operator !=(Rect lhs, Rect rhs) { return !lhs.Equals(rhs); }

        /// <inheritdoc/>
        public bool Equals(Rect other)
        {
            return _x.Equals(other._x) && _y.Equals(other._y) && _width.Equals(other._width) && _height.Equals(other._height);
        }

        /// <inheritdoc/>
        public override bool Equals(object other)
        {
            return other is Rect && Equals((Rect)other);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return _x.GetHashCode() ^ (_width.GetHashCode() << 2) ^ (_y.GetHashCode() >> 2) ^ (_height.GetHashCode() >> 1);
        }

        /// <summary>Unity's format.</summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", _x, _y, _width, _height);
        }
    }
}
