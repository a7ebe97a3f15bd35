// Stand-in for the Unity engine: the pointer and keys as the start drives them, frame by frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityStandIn
{
    /// <summary>
    /// What the pointer and the keys do in the current frame. The start queues presses and releases; each frame
    /// takes at most one pointer step and one key step from its queue.
    /// </summary>
    internal static class InputState
    {
        private sealed class PointerStep
        {
            public bool Down;
            public GameObject Target;
            public float HoldSeconds;
            public Vector3? Move;
        }

        private sealed class KeyStep
        {
            public bool Down;
            public KeyCode Key;
        }

        private static readonly object _lock = new object();
        private static readonly Queue<PointerStep> _pointerSteps = new Queue<PointerStep>();
        private static readonly Queue<KeyStep> _keySteps = new Queue<KeyStep>();

        internal static bool _buttonDown;
        internal static bool _buttonUp;
        internal static bool _buttonHeld;
        internal static GameObject _target;
        internal static Collider _targetCollider;
        internal static Vector3 _mousePosition = new Vector3(480f, 320f, 0f);
        private static float _downTime;
        private static GameObject _clickTarget;

        internal static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> _keysUp = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> _keysHeld = new HashSet<KeyCode>();

        #region Queueing (the start)

        internal static void QueuePointerDown(GameObject target)
        {
            lock (_lock)
            {
                _pointerSteps.Enqueue(new PointerStep { Down = true, Target = target });
            }
        }

        internal static void QueuePointerUp(float holdSeconds)
        {
            lock (_lock)
            {
                _pointerSteps.Enqueue(new PointerStep { Down = false, HoldSeconds = holdSeconds });
            }
        }

        /// <summary>The held pointer moves by that many screen pixels in one frame (a drag).</summary>
        internal static void QueuePointerMove(Vector3 delta)
        {
            lock (_lock)
            {
                _pointerSteps.Enqueue(new PointerStep { Move = delta });
            }
        }

        internal static void QueueKey(KeyCode key)
        {
            lock (_lock)
            {
                _keySteps.Enqueue(new KeyStep { Down = true, Key = key });
                _keySteps.Enqueue(new KeyStep { Down = false, Key = key });
            }
        }

        #endregion

        #region Frame

        /// <summary>Applies this frame's pointer step and key step.</summary>
        internal static void BeginFrame()
        {
            if (_buttonUp)
            {
                _target = null;
                _targetCollider = null;
            }
            _buttonDown = false;
            _buttonUp = false;
            _clickTarget = null;
            _keysDown.Clear();
            _keysUp.Clear();
            lock (_lock)
            {
                if (_pointerSteps.Count > 0)
                {
                    PointerStep step = _pointerSteps.Peek();
                    if (step.Move.HasValue)
                    {
                        _pointerSteps.Dequeue();
                        _mousePosition += step.Move.Value;
                    }
                    else if (step.Down)
                    {
                        _pointerSteps.Dequeue();
                        Press(step.Target);
                    }
                    else if (!_buttonHeld || Time.unscaledTime - _downTime >= step.HoldSeconds - 1e-4f)
                    {
                        _pointerSteps.Dequeue();
                        Release();
                    }
                }
                if (_keySteps.Count > 0)
                {
                    KeyStep step = _keySteps.Dequeue();
                    if (step.Down)
                    {
                        _keysDown.Add(step.Key);
                        _keysHeld.Add(step.Key);
                    }
                    else
                    {
                        _keysUp.Add(step.Key);
                        _keysHeld.Remove(step.Key);
                    }
                }
            }
        }

        private static void Press(GameObject target)
        {
            _buttonDown = true;
            _buttonHeld = true;
            _downTime = Time.unscaledTime;
            _target = target;
            _targetCollider = null;
            _mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            if (target == null)
            {
                return;
            }
            _targetCollider = target.GetComponent<Collider>();
            if (_targetCollider == null)
            {
                _targetCollider = target.GetComponentInChildren<Collider>();
            }
            if (_targetCollider == null && ClickHandlerOf(target) == null)
            {
                // Unlike anything Unity does on a click, a BoxCollider is added to a target that
                // has neither a collider nor a click handler.
                _targetCollider = target.AddComponent<BoxCollider>();
            }
            Camera camera = Camera.main;
            if (camera != null)
            {
                Vector3 p = camera.WorldToScreenPoint(target.transform.position);
                if (p.z > 0f && p.x >= 0f && p.y >= 0f && p.x <= Screen.width && p.y <= Screen.height)
                {
                    _mousePosition = new Vector3(p.x, p.y, 0f);
                }
            }
        }

        private static void Release()
        {
            _buttonUp = true;
            _buttonHeld = false;
            if (_target != null)
            {
                _clickTarget = _target;
            }
        }

        /// <summary>The UI click of this frame (a release on a UI element), as the EventSystem would send it.</summary>
        internal static void DispatchClick()
        {
            GameObject target = _clickTarget;
            _clickTarget = null;
            if (target == null || !target.activeInHierarchy)
            {
                return;
            }
            GameObject handlerObject = ClickHandlerOf(target);
            if (handlerObject == null)
            {
                return;
            }
            GraphicRaycaster raycaster = handlerObject.GetComponentInParent<GraphicRaycaster>();
            if (raycaster != null && !raycaster.isActiveAndEnabled)
            {
                return;
            }
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.position = new Vector2(_mousePosition.x, _mousePosition.y);
            foreach (Component c in handlerObject._components.ToArray())
            {
                IPointerClickHandler handler = c as IPointerClickHandler;
                Behaviour behaviour = c as Behaviour;
                if (handler == null || c._destroyed || (behaviour != null && !behaviour.isActiveAndEnabled))
                {
                    continue;
                }
                Messages.Guard(() => handler.OnPointerClick(data), c);
            }
        }

        /// <summary>The object (the target or its nearest parent) that has an IPointerClickHandler, or null.</summary>
        private static GameObject ClickHandlerOf(GameObject target)
        {
            for (Transform t = target.transform; t != null; t = t._parent)
            {
                foreach (Component c in t._gameObject._components)
                {
                    if (c is IPointerClickHandler && !c._destroyed)
                    {
                        return t._gameObject;
                    }
                }
            }
            return null;
        }

        /// <summary>The hit of a ray cast from the pointer: the collider of the object under it, while it is pressed (or released this frame).</summary>
        internal static bool PointerHit(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            if (!(_buttonHeld || _buttonUp) || _target == null || !_target.activeInHierarchy || _targetCollider == null || !_targetCollider.enabled)
            {
                return false;
            }
            Vector3 point = _targetCollider.transform.position;
            float distance = Vector3.Dot(point - ray.origin, ray.direction);
            if (distance < 0f)
            {
                distance = 0f;
            }
            if (distance > maxDistance)
            {
                return false;
            }
            // The hit point is the collider's position and the normal faces back along the ray,
            // unlike Unity, which reports the surface point and surface normal.
            hit = new RaycastHit(_targetCollider, point, -ray.direction, distance);
            return true;
        }

        internal static bool IsPointerPosition(Vector3 screenPosition)
        {
            return screenPosition.x == _mousePosition.x && screenPosition.y == _mousePosition.y;
        }

        #endregion

        internal static void Clear()
        {
            lock (_lock)
            {
                _pointerSteps.Clear();
                _keySteps.Clear();
            }
            _buttonDown = false;
            _buttonUp = false;
            _buttonHeld = false;
            _target = null;
            _targetCollider = null;
            _clickTarget = null;
            _mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            _keysDown.Clear();
            _keysUp.Clear();
            _keysHeld.Clear();
        }
    }
}
