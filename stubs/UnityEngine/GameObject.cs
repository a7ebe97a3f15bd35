// Stand-in for the Unity engine: GameObject, a named holder of components placed in the Transform hierarchy.
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>
    /// A named object in the world: a Transform and its other components, active or not.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _dontDestroyOnLoad;
        internal string _tag = "Untagged";

        /// <summary>True for a prefab's objects (Resources): not in any scene, never active, only their clones live.</summary>
        internal bool _asset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, null)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = false;
            if (components != null)
            {
                foreach (Type type in components)
                {
                    rect |= type == typeof(RectTransform);
                }
            }
            _transform = rect ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            World.Register(this);
            if (components != null)
            {
                foreach (Type type in components)
                {
                    if (!typeof(Transform).IsAssignableFrom(type))
                    {
                        AddComponent(type);
                    }
                }
            }
        }

        #region Properties

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>The object's own active flag, whatever its parents are.</summary>
        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        /// <summary>True when the object and all its parents are active.</summary>
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t._parent)
                {
                    if (!t._gameObject._activeSelf || t._gameObject._asset)
                    {
                        return false;
                    }
                }
                return !_destroyed;
            }
        }

        public string tag
        {
            get { return _tag; }
            // Any tag is kept here, unlike Unity, which throws for a tag that is not defined in
            // the tag manager.
            set { _tag = value ?? "Untagged"; }
        }

        /// <summary>
        /// Any int is kept here, unlike Unity, which accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        #endregion

        #region Methods

        public void SetActive(bool value)
        {
            World.SetActive(this, value);
        }

        public bool CompareTag(string tag)
        {
            return _tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Adds a component (and the ones its RequireComponent attributes name); it gets Awake and OnEnable at once when the object is active.</summary>
        public Component AddComponent(Type componentType)
        {
            return World.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in _components)
            {
                if (!c._destroyed && c.GetType().Name == type)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in _components)
            {
                if (!c._destroyed && c is T)
                {
                    list.Add((T)(object)c);
                }
            }
            return list.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                {
                    list.Add(c);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        /// <summary>The first component of that type on this object or a child, depth first; inactive ones only when asked.</summary>
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (Component c in World.ComponentsInChildren(this, type, includeInactive))
            {
                return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            foreach (Component c in World.ComponentsInChildren(this, typeof(T), includeInactive))
            {
                list.Add((T)(object)c);
            }
            return list.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return new List<Component>(World.ComponentsInChildren(this, type, includeInactive)).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        /// <summary>The first component of that type on this object or a parent.</summary>
        public Component GetComponentInParent(Type type)
        {
            // Inactive objects are searched here too, unlike Unity, whose default skips components
            // on inactive objects.
            for (Transform t = _transform; t != null; t = t._parent)
            {
                Component c = t._gameObject.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInParent<T>()
        {
            List<T> list = new List<T>();
            for (Transform t = _transform; t != null; t = t._parent)
            {
                list.AddRange(t._gameObject.GetComponents<T>());
            }
            return list.ToArray();
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        /// <summary>Calls the method of that name (public or not, with no parameter or one) on every script of this object.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = activeInHierarchy && Messages.Send(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError(string.Format("SendMessage {0} has no receiver!", methodName), this);
            }
        }

        public void BroadcastMessage(string methodName)
        {
            BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, object parameter)
        {
            BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            BroadcastMessage(methodName, null, options);
        }

        /// <summary>SendMessage to this object and all its active children.</summary>
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = false;
            List<GameObject> targets = new List<GameObject>();
            World.CollectHierarchy(this, targets);
            foreach (GameObject go in targets)
            {
                if (go.activeInHierarchy)
                {
                    received |= Messages.Send(go, methodName, parameter);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError(string.Format("BroadcastMessage {0} has no receiver!", methodName), this);
            }
        }

        public void SendMessageUpwards(string methodName)
        {
            SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessageUpwards(string methodName, object value)
        {
            SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options)
        {
            SendMessageUpwards(methodName, null, options);
        }

        /// <summary>SendMessage to this object and each of its parents.</summary>
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                for (Transform t = _transform; t != null; t = t._parent)
                {
                    received |= Messages.Send(t._gameObject, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError(string.Format("SendMessageUpwards {0} has no receiver!", methodName), this);
            }
        }

        #endregion

        #region Static methods

        /// <summary>The active object of that name; a name with '/' is a path from a root object.</summary>
        public static GameObject Find(string name)
        {
            return World.FindGameObject(name);
        }

        #endregion
    }
}
