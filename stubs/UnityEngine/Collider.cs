// Stand-in for the Unity engine: Collider and BoxCollider, the shapes rays and taps hit.
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>
    /// A shape that rays hit. A ray from the pointer hits the collider of the object the start taps.
    /// </summary>
    public class Collider : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        /// <summary>The world box around the shape.</summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        /// <summary>Casts the ray against this collider only.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            if (ray._fromPointer)
            {
                return InputState.PointerHit(ray, maxDistance, out hitInfo) && hitInfo.collider == this;
            }
            return Physics.HitCollider(this, ray, maxDistance, out hitInfo);
        }
    }

    /// <summary>A box collider: center and size in the object's local space.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;

        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 half = size * 0.5f;
                Bounds b = new Bounds(t.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3(
                        (i & 1) == 0 ? -half.x : half.x,
                        (i & 2) == 0 ? -half.y : half.y,
                        (i & 4) == 0 ? -half.z : half.z);
                    b.Encapsulate(t.TransformPoint(center + corner));
                }
                return b;
            }
        }
    }
}
