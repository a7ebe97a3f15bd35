// Stand-in for the Unity engine: the one world of objects, their life cycle, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    /// <summary>
    /// Every live GameObject, and the rules of their life: Awake/OnEnable when they come alive, Start before the
    /// first Update, OnDisable/OnDestroy when they go, Destroy at the end of the frame, cloning.
    /// </summary>
    internal static partial class World
    {
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _scripts = new List<MonoBehaviour>();
        internal static readonly List<Camera> _cameras = new List<Camera>();
        internal static readonly List<Collider> _colliders = new List<Collider>();
        private static readonly List<KeyValuePair<Object, float>> _pendingDestroys = new List<KeyValuePair<Object, float>>();

        /// <summary>While above zero (a level is being built or a clone made), new components wait for their Awake.</summary>
        private static int _deferDepth;
        private static readonly List<Component> _deferred = new List<Component>();
        private static int _deadCount;

        /// <summary>While above zero (Resources builds a prefab), new objects are assets: outside the world, never alive.</summary>
        internal static int _assetDepth;

        #region Registry

        internal static void Register(GameObject go)
        {
            if (_assetDepth > 0)
            {
                go._asset = true;
                return;
            }
            _objects.Add(go);
            if (_build != null)
            {
                _build.Objects.Add(go);
            }
        }

        /// <summary>The live objects in creation order (a copy).</summary>
        internal static GameObject[] LiveObjects()
        {
            List<GameObject> list = new List<GameObject>(_objects.Count);
            foreach (GameObject go in _objects)
            {
                if (!go._destroyed)
                {
                    list.Add(go);
                }
            }
            return list.ToArray();
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (Component c in go._components.ToArray())
                {
                    if (!c._destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        internal static GameObject FindGameObject(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in LiveObjects())
                {
                    if (go._transform._parent == null && go.name == rootName && go.activeInHierarchy)
                    {
                        Transform found = slash < 0 ? go._transform : go._transform.Find(path.Substring(slash + 1));
                        if (found != null && found._gameObject.activeInHierarchy)
                        {
                            return found._gameObject;
                        }
                    }
                }
                return null;
            }
            foreach (GameObject go in LiveObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>The object and all its descendants, depth first.</summary>
        internal static void CollectHierarchy(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go._transform._children.ToArray())
            {
                CollectHierarchy(child._gameObject, into);
            }
        }

        internal static IEnumerable<Component> ComponentsInChildren(GameObject go, Type type, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                yield break;
            }
            foreach (Component c in go._components.ToArray())
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                {
                    yield return c;
                }
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                foreach (Component c in ComponentsInChildren(child._gameObject, type, includeInactive))
                {
                    yield return c;
                }
            }
        }

        internal static Type FindType(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = assembly.GetType(name, false);
                if (t != null)
                {
                    return t;
                }
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t != null && t.Name == name)
                    {
                        return t;
                    }
                }
            }
            return null;
        }

        /// <summary>The hierarchy path of an object, e.g. "GUI/Popup/Title".</summary>
        internal static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go._transform._parent; t != null; t = t._parent)
            {
                path = t._gameObject.name + "/" + path;
            }
            return path;
        }

        #endregion

        #region Lists

        /// <summary>Removes that very item (Unity's equality makes all destroyed objects equal).</summary>
        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int index = IndexOfRef(list, item);
            if (index >= 0)
            {
                list.RemoveAt(index);
            }
        }

        internal static int IndexOfRef<T>(List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (ReferenceEquals(list[i], item))
                {
                    return i;
                }
            }
            return -1;
        }

        #endregion

        #region Components

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go == null)
            {
                throw new NullReferenceException("AddComponent on a destroyed GameObject.");
            }
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type == typeof(Transform))
            {
                Debug.LogError(string.Format("AddComponent: cannot add a component of type {0}.", type));
                return null;
            }
            if (type == typeof(RectTransform))
            {
                return MakeRectTransform(go);
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && go.GetComponent(required) == null)
                    {
                        AddComponent(go, ConcreteType(required));
                    }
                }
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            Attach(go, component);
            if (go._asset)
            {
                return component;
            }
            if (_build != null)
            {
                _build.Added.Add(component);
            }
            if (_deferDepth > 0)
            {
                _deferred.Add(component);
            }
            else
            {
                Wake(component);
            }
            return component;
        }

        /// <summary>A concrete type for a required or filled component type (Collider → BoxCollider, Renderer → MeshRenderer).</summary>
        internal static Type ConcreteType(Type type)
        {
            if (type == typeof(Collider))
            {
                return typeof(BoxCollider);
            }
            if (type == typeof(Renderer))
            {
                return typeof(MeshRenderer);
            }
            return type;
        }

        private static void Attach(GameObject go, Component component)
        {
            component._gameObject = go;
            go._components.Add(component);
            if (go._asset)
            {
                return;
            }
            MonoBehaviour script = component as MonoBehaviour;
            if (script != null)
            {
                _scripts.Add(script);
            }
            Camera camera = component as Camera;
            if (camera != null)
            {
                _cameras.Add(camera);
            }
            Collider collider = component as Collider;
            if (collider != null)
            {
                _colliders.Add(collider);
            }
        }

        private static RectTransform MakeRectTransform(GameObject go)
        {
            Transform old = go._transform;
            RectTransform rect = old as RectTransform;
            if (rect != null)
            {
                return rect;
            }
            rect = new RectTransform();
            rect._gameObject = go;
            rect.localPosition = old.localPosition;
            rect.localRotation = old.localRotation;
            rect.localScale = old.localScale;
            rect._parent = old._parent;
            if (old._parent != null)
            {
                int index = IndexOfRef(old._parent._children, old);
                old._parent._children[index] = rect;
            }
            foreach (Transform child in old._children)
            {
                child._parent = rect;
                rect._children.Add(child);
            }
            old._children.Clear();
            old._destroyed = true;
            go._components[0] = rect;
            go._transform = rect;
            rect._awoken = true;
            return rect;
        }

        /// <summary>Awake then OnEnable for a component whose object is active, once.</summary>
        private static void Wake(Component c)
        {
            if (c._awoken || c._destroyed || !c._gameObject.activeInHierarchy)
            {
                return;
            }
            c._awoken = true;
            MonoBehaviour script = c as MonoBehaviour;
            if (script == null)
            {
                return;
            }
            Messages.Call(script, "Awake");
            CallOnEnable(script);
        }

        private static void CallOnEnable(MonoBehaviour script)
        {
            if (!script._destroyed && script._enabled && !script._enabledCalled && script._gameObject.activeInHierarchy)
            {
                script._enabledCalled = true;
                Messages.Call(script, "OnEnable");
            }
        }

        private static void CallOnDisable(Component c)
        {
            if (c._enabledCalled)
            {
                c._enabledCalled = false;
                Messages.Call(c, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour script = behaviour as MonoBehaviour;
            if (script == null || !script._awoken || script._destroyed)
            {
                return;
            }
            if (script._enabled)
            {
                CallOnEnable(script);
            }
            else
            {
                CallOnDisable(script);
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            // A destroyed object is left as it is here, with no error. In Unity, calling SetActive
            // on a destroyed GameObject throws MissingReferenceException.
            if (go._activeSelf == value || go._destroyed)
            {
                return;
            }
            bool wasActive = go.activeInHierarchy;
            go._activeSelf = value;
            HierarchyChanged(go, wasActive);
        }

        /// <summary>After an object's own flag or parent changed: wakes, enables or disables what changed state.</summary>
        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            bool nowActive = go.activeInHierarchy;
            if (wasActive == nowActive)
            {
                return;
            }
            List<GameObject> affected = new List<GameObject>();
            affected.Add(go);
            foreach (Transform child in go._transform._children.ToArray())
            {
                CollectActiveSelf(child._gameObject, affected);
            }
            foreach (GameObject g in affected)
            {
                foreach (Component c in g._components.ToArray())
                {
                    if (c._destroyed)
                    {
                        continue;
                    }
                    if (nowActive)
                    {
                        if (_deferDepth > 0 && !c._awoken)
                        {
                            continue;
                        }
                        if (!c._awoken)
                        {
                            Wake(c);
                        }
                        else if (c is MonoBehaviour)
                        {
                            CallOnEnable((MonoBehaviour)c);
                        }
                    }
                    else
                    {
                        CallOnDisable(c);
                        MonoBehaviour script = c as MonoBehaviour;
                        if (script != null)
                        {
                            Scheduler.StopAll(script);
                        }
                    }
                }
            }
        }

        private static void CollectActiveSelf(GameObject go, List<GameObject> into)
        {
            if (!go._activeSelf)
            {
                return;
            }
            into.Add(go);
            foreach (Transform child in go._transform._children.ToArray())
            {
                CollectActiveSelf(child._gameObject, into);
            }
        }

        /// <summary>Ends a deferral: the waiting components get Awake and OnEnable, in the order they were added.</summary>
        private static void EndDefer()
        {
            _deferDepth--;
            if (_deferDepth > 0)
            {
                return;
            }
            while (_deferred.Count > 0)
            {
                Component[] batch = _deferred.ToArray();
                _deferred.Clear();
                foreach (Component c in batch)
                {
                    Wake(c);
                }
            }
        }

        #endregion

        #region Frame passes

        private static bool Runs(MonoBehaviour script)
        {
            return !script._destroyed && script._awoken && script._enabled && script._gameObject.activeInHierarchy;
        }

        /// <summary>Start for every enabled script that has not had it, before its first Update.</summary>
        internal static void StartPass()
        {
            for (int round = 0; round < 10; round++)
            {
                bool any = false;
                foreach (MonoBehaviour script in _scripts.ToArray())
                {
                    if (script._started || !Runs(script))
                    {
                        continue;
                    }
                    script._started = true;
                    any = true;
                    object result = Messages.Call(script, "Start");
                    IEnumerator routine = result as IEnumerator;
                    if (routine != null && Runs(script))
                    {
                        script.StartCoroutine(routine);
                    }
                }
                if (!any)
                {
                    break;
                }
            }
        }

        internal static void UpdatePass(bool late)
        {
            foreach (MonoBehaviour script in _scripts.ToArray())
            {
                if (!script._started || !Runs(script))
                {
                    continue;
                }
                Action call = late ? script.LateUpdateCall : script.UpdateCall;
                if (call != null)
                {
                    Messages.Guard(call, script);
                }
            }
        }

        /// <summary>Calls a message with an argument (OnApplicationPause, OnLevelWasLoaded) on every script of an active object.</summary>
        internal static void Broadcast(string message, object argument, bool withArgument)
        {
            foreach (MonoBehaviour script in _scripts.ToArray())
            {
                if (script._destroyed || !script._awoken || !script._gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (withArgument)
                {
                    Messages.CallWithArgument(script, message, argument);
                }
                else
                {
                    Messages.Call(script, message);
                }
            }
        }

        #endregion

        #region Destroy

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            _pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        /// <summary>Destroys what Destroy asked for whose time has come (end of frame).</summary>
        internal static void ProcessDestroys()
        {
            if (_pendingDestroys.Count == 0)
            {
                return;
            }
            float now = Time.time;
            List<Object> due = new List<Object>();
            for (int i = 0; i < _pendingDestroys.Count; i++)
            {
                if (_pendingDestroys[i].Value <= now)
                {
                    due.Add(_pendingDestroys[i].Key);
                    _pendingDestroys.RemoveAt(i);
                    i--;
                }
            }
            foreach (Object obj in due)
            {
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Component component = obj as Component;
            if (component != null)
            {
                if (component is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + component.name + "'.");
                    return;
                }
                CallOnDisable(component);
                if (component._awoken && component is MonoBehaviour)
                {
                    Messages.Call(component, "OnDestroy");
                }
                Forget(component);
                RemoveRef(component._gameObject._components, component);
                return;
            }
            obj._destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = new List<GameObject>();
            CollectHierarchy(go, all);
            foreach (GameObject g in all)
            {
                foreach (Component c in g._components.ToArray())
                {
                    if (!c._destroyed)
                    {
                        CallOnDisable(c);
                        MonoBehaviour script = c as MonoBehaviour;
                        if (script != null)
                        {
                            Scheduler.StopAll(script);
                        }
                    }
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g._components.ToArray())
                {
                    if (!c._destroyed && c._awoken && c is MonoBehaviour)
                    {
                        Messages.Call(c, "OnDestroy");
                    }
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g._components.ToArray())
                {
                    Forget(c);
                }
                g._destroyed = true;
                _deadCount++;
            }
            Transform parent = go._transform._parent;
            if (parent != null)
            {
                RemoveRef(parent._children, go._transform);
            }
            if (_deadCount > 256)
            {
                _objects.RemoveAll(o => o._destroyed);
                _scripts.RemoveAll(s => s._destroyed);
                _deadCount = 0;
            }
        }

        private static void Forget(Component c)
        {
            c._destroyed = true;
            MonoBehaviour script = c as MonoBehaviour;
            if (script != null)
            {
                Scheduler.StopAll(script);
                Scheduler.CancelInvoke(script, null);
            }
            Camera camera = c as Camera;
            if (camera != null)
            {
                RemoveRef(_cameras, camera);
            }
            Collider collider = c as Collider;
            if (collider != null)
            {
                RemoveRef(_colliders, collider);
            }
        }

        /// <summary>Destroys every object (those kept by DontDestroyOnLoad too, unless keepKept).</summary>
        internal static void DestroyAll(bool keepKept)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (go._destroyed || go._transform._parent != null)
                {
                    continue;
                }
                if (keepKept && go._dontDestroyOnLoad)
                {
                    continue;
                }
                DestroyGameObject(go);
            }
            _objects.RemoveAll(o => o._destroyed);
            _scripts.RemoveAll(s => s._destroyed);
            _deadCount = 0;
        }

        internal static void Clear()
        {
            DestroyAll(false);
            _objects.Clear();
            _scripts.Clear();
            _cameras.Clear();
            _colliders.Clear();
            _pendingDestroys.Clear();
            _deferred.Clear();
            _deferDepth = 0;
            _build = null;
            _levelLoaded = false;
        }

        #endregion
    }
}
