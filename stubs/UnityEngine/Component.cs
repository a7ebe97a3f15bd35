// Stand-in for the Unity engine: Component, a part of a GameObject, with shortcuts to its object's members.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A part attached to a GameObject.
    /// </summary>
    public class Component : Object
    {
        internal GameObject _gameObject;

        /// <summary>Awake has run (scripts) or the component was set up (others).</summary>
        internal bool _awoken;

        /// <summary>OnEnable has run and OnDisable not since.</summary>
        internal bool _enabledCalled;

        /// <summary>Start has run.</summary>
        internal bool _started;

        #region Properties

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            // With no GameObject this gives null; in Unity a component always belongs to a
            // GameObject.
            get { return _gameObject != null ? _gameObject._transform : null; }
        }

        public override string name
        {
            get { return _gameObject != null ? _gameObject.name : base.name; }
            set
            {
                if (_gameObject != null)
                {
                    _gameObject.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        #endregion

        #region Methods

        public bool CompareTag(string tag)
        {
            return _gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return _gameObject.GetComponent(type);
        }

        public Component GetComponent(string type)
        {
            return _gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return _gameObject.GetComponents<T>();
        }

        public Component[] GetComponents(Type type)
        {
            return _gameObject.GetComponents(type);
        }

        public T GetComponentInChildren<T>()
        {
            return _gameObject.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return _gameObject.GetComponentInChildren(type, false);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return _gameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return _gameObject.GetComponentsInChildren(type, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return _gameObject.GetComponentInParent<T>();
        }

        public Component GetComponentInParent(Type type)
        {
            return _gameObject.GetComponentInParent(type);
        }

        public T[] GetComponentsInParent<T>()
        {
            return _gameObject.GetComponentsInParent<T>();
        }

        public void SendMessage(string methodName)
        {
            _gameObject.SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            _gameObject.SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            _gameObject.SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            _gameObject.SendMessage(methodName, value, options);
        }

        public void BroadcastMessage(string methodName)
        {
            _gameObject.BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, object parameter)
        {
            _gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            _gameObject.BroadcastMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            _gameObject.BroadcastMessage(methodName, parameter, options);
        }

        public void SendMessageUpwards(string methodName)
        {
            _gameObject.SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessageUpwards(string methodName, object value)
        {
            _gameObject.SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options)
        {
            _gameObject.SendMessageUpwards(methodName, null, options);
        }

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            _gameObject.SendMessageUpwards(methodName, value, options);
        }

        #endregion
    }
}
