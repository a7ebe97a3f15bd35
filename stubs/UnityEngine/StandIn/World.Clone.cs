// Stand-in for the Unity engine: Instantiate, the cloning of objects with their children and their components' field values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    internal static partial class World
    {
        private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        #region Instantiate

        /// <summary>
        /// Clones a GameObject with its children and components, or the GameObject of a component (answering the
        /// clone's matching component), or an asset (a shallow copy). Serialized fields are copied; references to
        /// objects inside the cloned hierarchy point at their clones. The clone's scripts get Awake and OnEnable at once.
        /// </summary>
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceRoot = original as GameObject;
            Component sourceComponent = original as Component;
            if (sourceComponent != null)
            {
                sourceRoot = sourceComponent.gameObject;
            }
            if (sourceRoot == null)
            {
                return original.CloneAsset();
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            _deferDepth++;
            GameObject root;
            try
            {
                root = CloneHierarchy(sourceRoot, null, map, pairs);
                root.name = sourceRoot.name + "(Clone)";
                foreach (KeyValuePair<Component, Component> pair in pairs)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
                Transform t = root._transform;
                if (parent != null)
                {
                    t._parent = parent;
                    parent._children.Add(t);
                }
                else
                {
                    t.localPosition = sourceRoot._transform.position;
                    t.localRotation = sourceRoot._transform.rotation;
                }
                if (position.HasValue)
                {
                    t.position = position.Value;
                }
                if (rotation.HasValue)
                {
                    t.rotation = rotation.Value;
                }
                if (_build != null)
                {
                    foreach (KeyValuePair<Component, Component> pair in pairs)
                    {
                        _build.Added.Add(pair.Value);
                    }
                }
            }
            finally
            {
                EndDefer();
            }
            if (sourceComponent != null)
            {
                return map[sourceComponent];
            }
            return root;
        }

        private static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = source._transform is RectTransform
                ? new GameObject(source.name, typeof(RectTransform))
                : new GameObject(source.name);
            copy._tag = source._tag;
            copy.layer = source.layer;
            copy._activeSelf = source._activeSelf;
            Transform st = source._transform;
            Transform ct = copy._transform;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            // Of the RectTransform values only sizeDelta is carried over here. Unity copies the
            // whole RectTransform, including anchors and pivot.
            RectTransform sr = st as RectTransform;
            if (sr != null)
            {
                ((RectTransform)ct).sizeDelta = sr.sizeDelta;
            }
            ct._awoken = true;
            if (parent != null)
            {
                ct._parent = parent;
                parent._children.Add(ct);
            }
            map[source] = copy;
            map[st] = ct;
            foreach (Component c in source._components.ToArray())
            {
                if (c._destroyed || c is Transform)
                {
                    continue;
                }
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(copy, cc);
                Behaviour b = c as Behaviour;
                if (b != null)
                {
                    ((Behaviour)cc)._enabled = b._enabled;
                }
                _deferred.Add(cc);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in st._children.ToArray())
            {
                if (!child._destroyed)
                {
                    CloneHierarchy(child._gameObject, ct, map, pairs);
                }
            }
            return copy;
        }

        #endregion

        #region Field copy

        /// <summary>The engine's own bases, whose fields are bookkeeping and never copied.</summary>
        private static bool IsBookkeeping(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(GameObject) || t == typeof(object);
        }

        private static bool IsEngineType(Type t)
        {
            return t.Assembly == typeof(Object).Assembly;
        }

        /// <summary>The fields Unity serializes on a script type: public (not NonSerialized) or [SerializeField], not static, not read-only.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && !IsBookkeeping(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(FieldFlags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
                    {
                        continue;
                    }
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                    {
                        yield return f;
                    }
                }
            }
        }

        /// <summary>True when Unity would serialize a field of that type.</summary>
        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer)
            {
                return false;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(t.GetGenericArguments()[0]);
            }
            if (IsEngineType(t))
            {
                return true;
            }
            if (t.IsAbstract || t.IsGenericType || (t.Namespace != null && t.Namespace.StartsWith("System")))
            {
                return false;
            }
            return t.IsSerializable;
        }

        private static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != null && !IsBookkeeping(t); t = t.BaseType)
            {
                if (!IsEngineType(t))
                {
                    continue;
                }
                foreach (FieldInfo f in t.GetFields(FieldFlags))
                {
                    if (f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    f.SetValue(target, CopyValue(f.GetValue(source), map, 0));
                }
            }
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                if (IsEngineType(f.DeclaringType) || !IsSerializableType(f.FieldType))
                {
                    continue;
                }
                f.SetValue(target, CopyValue(f.GetValue(source), map, 0));
            }
        }

        /// <summary>A field value for a clone: references into the cloned hierarchy remapped, arrays, lists and serializable data copied.</summary>
        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            Object obj = value as Object;
            if (obj != null || value is Object)
            {
                Object mapped;
                return map.TryGetValue((Object)value, out mapped) ? mapped : value;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string)
            {
                return value;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map, depth + 1));
                }
                return list;
            }
            // A UnityEvent field gets a fresh, empty event here, so its persistent listeners are
            // lost. Unity copies them with the rest of the serialized data.
            if (value is UnityEventBase)
            {
                return Activator.CreateInstance(type, true);
            }
            // Plain serializable classes nested deeper than 6 levels are not copied here; the
            // clone shares the source's instance. Unity's serialization goes down 10 levels.
            if (!type.IsValueType && depth < 6 && !IsEngineType(type) && IsSerializableType(type) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object copy = Activator.CreateInstance(type);
                foreach (FieldInfo f in SerializedFields(type))
                {
                    if (IsSerializableType(f.FieldType))
                    {
                        f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
                    }
                }
                return copy;
            }
            return value;
        }

        #endregion
    }
}
