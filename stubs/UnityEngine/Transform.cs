// Stand-in for the Unity engine: Transform, the place of an object in the hierarchy and in space.
using System.Collections;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>
    /// Position, rotation and scale of an object, local to its parent, and the parent/child hierarchy.
    /// Enumerating a Transform yields its children.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition = new Vector3(0f, 0f, 0f);
        private Quaternion _localRotation = new Quaternion(0f, 0f, 0f, 1f);
        private Vector3 _localScale = new Vector3(1f, 1f, 1f);

        internal Transform()
        {
        }

        #region Hierarchy

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t._parent != null)
                {
                    t = t._parent;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return _children.Count; }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>Moves the object under parent (null: to the root), keeping its world placement when asked.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == _parent)
            {
                return;
            }
            for (Transform t = parent; t != null; t = t._parent)
            {
                if (t == this)
                {
                    Debug.LogError("Cannot make a transform a child of itself.");
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = _gameObject.activeInHierarchy;
            if (_parent != null)
            {
                World.RemoveRef(_parent._children, this);
            }
            _parent = parent;
            if (parent != null)
            {
                parent._children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = parent != null ? parent.lossyScale : new Vector3(1f, 1f, 1f);
                _localScale = new Vector3(Div(worldScale.x, parentScale.x), Div(worldScale.y, parentScale.y), Div(worldScale.z, parentScale.z));
            }
            World.HierarchyChanged(_gameObject, wasActive);
        }

        public Transform GetChild(int index)
        {
            return _children[index];
        }

        /// <summary>The child of that name, or the descendant at a path such as "a/b".</summary>
        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current._children)
                {
                    if (child._gameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public void SetSiblingIndex(int index)
        {
            // A root object is left where it is in this stub, unlike Unity, which reorders root
            // objects among the scene's roots.
            if (_parent == null)
            {
                return;
            }
            List<Transform> siblings = _parent._children;
            World.RemoveRef(siblings, this);
            siblings.Insert(System.Math.Max(0, System.Math.Min(index, siblings.Count)), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public IEnumerator GetEnumerator()
        {
            return _children.ToArray().GetEnumerator();
        }

        #endregion

        #region Local placement

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return _localRotation.eulerAngles; }
            set { _localRotation = Quaternion.Euler(value); }
        }

        #endregion

        #region World placement

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>The world scale, taken as the product of the local scales (rotation ignored).</summary>
        public Vector3 lossyScale
        {
            // Unity's lossyScale takes rotated parents into account. This stub multiplies the
            // scales axis by axis, so results differ once a rotated parent has non-uniform scale.
            get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = SpaceMath.LookRotation(value, Vector3.up); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = SpaceMath.FromToRotation(Vector3.right, value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = SpaceMath.FromToRotation(Vector3.up, value); }
        }

        #endregion

        #region Methods

        /// <summary>A point from this object's local space to world space.</summary>
        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = _localPosition + _localRotation * Vector3.Scale(_localScale, position);
            return _parent == null ? p : _parent.TransformPoint(p);
        }

        public Vector3 TransformPoint(float x, float y, float z)
        {
            return TransformPoint(new Vector3(x, y, z));
        }

        /// <summary>A point from world space to this object's local space.</summary>
        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = _parent == null ? position : _parent.InverseTransformPoint(position);
            p = Quaternion.Inverse(_localRotation) * (p - _localPosition);
            return new Vector3(Div(p.x, _localScale.x), Div(p.y, _localScale.y), Div(p.z, _localScale.z));
        }

        public Vector3 InverseTransformPoint(float x, float y, float z)
        {
            return InverseTransformPoint(new Vector3(x, y, z));
        }

        /// <summary>Moves the object by translation in its own axes.</summary>
        public void Translate(Vector3 translation)
        {
            position = position + rotation * translation;
        }

        public void Translate(float x, float y, float z)
        {
            Translate(new Vector3(x, y, z));
        }

        /// <summary>Turns the object by Euler angles about its own axes.</summary>
        public void Rotate(Vector3 eulerAngles)
        {
            _localRotation = _localRotation * Quaternion.Euler(eulerAngles);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle));
        }

        public void Rotate(Vector3 axis, float angle)
        {
            _localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition)
        {
            LookAt(worldPosition, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            rotation = SpaceMath.LookRotation(worldPosition - position, worldUp);
        }

        private static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        #endregion
    }
}
