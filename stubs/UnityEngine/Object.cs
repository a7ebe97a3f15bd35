// Stand-in for the Unity engine: Object, the base of everything the engine owns (names, ids, Destroy, Instantiate, find, Unity's null test).
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>
    /// Base class of all engine objects. A destroyed object compares equal to null and tests false, as in Unity.
    /// </summary>
    public class Object
    {
        private static int _nextInstanceId = 1;

        private int _instanceId;
        private string _name;

        /// <summary>Set once the object is destroyed; from then on it compares equal to null.</summary>
        internal bool _destroyed;

        public Object()
        {
            _instanceId = _nextInstanceId++;
        }

        #region Properties

        /// <summary>The object's name (a component answers its GameObject's name).</summary>
        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        #endregion

        #region Methods

        /// <summary>A shallow copy of an asset (Instantiate of a non-scene object), with its own id.</summary>
        internal Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy._instanceId = _nextInstanceId++;
            copy._name = _name + "(Clone)";
            return copy;
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", name, GetType().FullName);
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (ReferenceEquals(o, null) && other != null)
            {
                return false;
            }
            return CompareObjects(this, o);
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        #endregion

        #region Operators

        public static bool operator ==(Object x, Object y)
        {
            return CompareObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareObjects(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !CompareObjects(exists, null);
        }

        private static bool CompareObjects(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null) || x._destroyed;
            bool yNull = ReferenceEquals(y, null) || y._destroyed;
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        #endregion

        #region Static methods

        /// <summary>Destroys the object at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>Destroys the object at the end of the frame once t seconds (scaled time) have passed.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (obj == null)
            {
                return;
            }
            World.ScheduleDestroy(obj, t);
        }

        /// <summary>Destroys the object now.</summary>
        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (obj == null)
            {
                return;
            }
            World.DestroyNow(obj);
        }

        /// <summary>Keeps the object (or the GameObject of a component) when a new level loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component component = target as Component;
            if (component != null)
            {
                go = component.gameObject;
            }
            if (go != null)
            {
                go._dontDestroyOnLoad = true;
            }
        }

        /// <summary>Clones a GameObject (with its children and components), a component (its whole GameObject), or an asset.</summary>
        public static Object Instantiate(Object original)
        {
            return World.Clone(original, null, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return World.Clone(original, position, rotation, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return World.Clone(original, null, null, parent);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)World.Clone(original, null, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)World.Clone(original, position, rotation, null);
        }

        /// <summary>The first active component (or ScriptableObject) of that type, or null.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object found in World.FindObjects(type))
            {
                return found;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object found in World.FindObjects(typeof(T)))
            {
                list.Add((T)found);
            }
            return list.ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(World.FindObjects(type)).ToArray();
        }

        #endregion
    }
}
