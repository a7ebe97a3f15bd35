// Stand-in for the Unity engine: Camera, the projection between the world and the 960 x 640 screen.
using System;
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>
    /// A view of the world onto the screen: perspective (fieldOfView) or orthographic (orthographicSize), looking
    /// along its transform's forward. Nothing is drawn; the projections are real.
    /// </summary>
    public class Camera : Behaviour
    {
        private float _aspect = -1f;

        public float fieldOfView { get; set; } = 60f;

        public float nearClipPlane { get; set; } = 0.3f;

        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public float depth { get; set; }

        /// <summary>Width over height; the screen's unless set.</summary>
        public float aspect
        {
            get { return _aspect > 0f ? _aspect : (float)Screen.width / Screen.height; }
            set { _aspect = value; }
        }

        /// <summary>Width of the camera's view in screen pixels (the whole screen).</summary>
        public int pixelWidth
        {
            get { return Screen.width; }
        }

        /// <summary>Height of the camera's view in screen pixels (the whole screen).</summary>
        public int pixelHeight
        {
            get { return Screen.height; }
        }

        /// <summary>The aspect follows the screen again.</summary>
        public void ResetAspect()
        {
            _aspect = -1f;
        }

        /// <summary>The first enabled camera tagged "MainCamera", else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera camera in World._cameras)
                {
                    if (camera._destroyed || !camera.isActiveAndEnabled)
                    {
                        continue;
                    }
                    if (camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                    if (first == null)
                    {
                        first = camera;
                    }
                }
                return first;
            }
        }

        /// <summary>Screen pixels (and z: distance along the view) of a world point.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeightAt(local.z);
            float halfWidth = halfHeight * aspect;
            float x = halfWidth == 0f ? 0f : local.x / halfWidth;
            float y = halfHeight == 0f ? 0f : local.y / halfHeight;
            return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, local.z);
        }

        /// <summary>The world point at screen pixels x, y and distance z along the view.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeightAt(position.z);
            float halfWidth = halfHeight * aspect;
            Vector3 local = new Vector3(
                (position.x / Screen.width * 2f - 1f) * halfWidth,
                (position.y / Screen.height * 2f - 1f) * halfHeight,
                position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>The ray from the camera through screen pixels x, y.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.forward : origin - transform.position;
            Ray ray = new Ray(origin, direction);
            ray._fromPointer = InputState.IsPointerPosition(position);
            return ray;
        }

        private float HalfHeightAt(float distance)
        {
            if (orthographic)
            {
                return orthographicSize;
            }
            return distance * (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
        }
    }
}
