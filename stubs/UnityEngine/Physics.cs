// Stand-in for the Unity engine: Physics ray casts, Ray and RaycastHit.
using System;
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>A half-line from origin along a unit direction.</summary>
    public struct Ray
    {
        private Vector3 _origin;
        private Vector3 _direction;

        /// <summary>Made by Camera.ScreenPointToRay at the pointer's position.</summary>
        internal bool _fromPointer;

        public Ray(Vector3 origin, Vector3 direction)
        {
            _origin = origin;
            _direction = direction.normalized;
            _fromPointer = false;
        }

        public Vector3 origin
        {
            get { return _origin; }
            set { _origin = value; }
        }

        public Vector3 direction
        {
            get { return _direction; }
            set { _direction = value.normalized; }
        }

        public Vector3 GetPoint(float distance)
        {
            return _origin + _direction * distance;
        }
    }

    /// <summary>What a ray cast hit.</summary>
    public struct RaycastHit
    {
        private Collider _collider;
        private Vector3 _point;
        private Vector3 _normal;
        private float _distance;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            _collider = collider;
            _point = point;
            _normal = normal;
            _distance = distance;
        }

        public Collider collider
        {
            get { return _collider; }
        }

        public Vector3 point
        {
            get { return _point; }
            set { _point = value; }
        }

        public Vector3 normal
        {
            get { return _normal; }
            set { _normal = value; }
        }

        public float distance
        {
            get { return _distance; }
            set { _distance = value; }
        }

        public Transform transform
        {
            get { return _collider != null ? _collider.transform : null; }
        }
    }

    /// <summary>
    /// Ray casts. A ray from the pointer (Camera.ScreenPointToRay at Input.mousePosition) hits the collider of the
    /// object the start put the pointer on, and nothing else. Any other ray is tested against the world boxes of
    /// the enabled colliders of active objects in the layer mask.
    /// </summary>
    public class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(ray, out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            // A pointer ray hits only the pressed object's collider and ignores the layer mask,
            // unlike Unity, which casts it against every collider.
            if (ray._fromPointer)
            {
                return InputState.PointerHit(ray, maxDistance, out hitInfo);
            }
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (Collider collider in World._colliders.ToArray())
            {
                RaycastHit hit;
                if (InMask(collider, layerMask) && HitCollider(collider, ray, maxDistance, out hit) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        private static bool InMask(Collider collider, int layerMask)
        {
            return (layerMask & (1 << (collider.gameObject.layer & 31))) != 0;
        }

        /// <summary>The ray against the collider's world box (slab test).</summary>
        internal static bool HitCollider(Collider collider, Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            if (collider._destroyed || !collider.enabled || !collider.gameObject.activeInHierarchy)
            {
                return false;
            }
            // Every collider is treated as its axis-aligned world box, unlike Unity, which tests
            // the real shape, such as a sphere or a rotated box.
            Bounds b = collider.bounds;
            Vector3 min = b.min;
            Vector3 max = b.max;
            // Starting at 0 reports a ray that begins inside a box as a hit at distance 0, unlike
            // Unity, which does not detect colliders the ray starts inside.
            float tMin = 0f;
            float tMax = maxDistance;
            Vector3 normal = Vector3.zero;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { min.x, min.y, min.z };
            float[] hi = { max.x, max.y, max.z };
            for (int axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(d[axis]) < 1e-9f)
                {
                    if (o[axis] < lo[axis] || o[axis] > hi[axis])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[axis] - o[axis]) / d[axis];
                float t2 = (hi[axis] - o[axis]) / d[axis];
                float sign = -1f;
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                    sign = 1f;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
                }
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax)
                {
                    return false;
                }
            }
            hit = new RaycastHit(collider, ray.GetPoint(tMin), normal, tMin);
            return true;
        }
    }
}
