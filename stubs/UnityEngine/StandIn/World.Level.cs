// Stand-in for the Unity engine: loading a level (the scene a builder makes) and filling its serialized fields as a scene would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    internal static partial class World
    {
        /// <summary>How deep placeholders are made inside placeholders.</summary>
        private const int MaxFillDepth = 3;

        /// <summary>What a level's builder made, while it is being built and filled.</summary>
        private sealed class LevelBuild
        {
            public readonly List<GameObject> Objects = new List<GameObject>();
            public readonly List<Component> Added = new List<Component>();
            public readonly HashSet<GameObject> Placeholders = new HashSet<GameObject>();
        }

        private static LevelBuild _build;

        /// <summary>True once a level was loaded: Unity sends OnLevelWasLoaded for the loads after the first only.</summary>
        private static bool _levelLoaded;
        internal static readonly Dictionary<int, Action> _builders = new Dictionary<int, Action>();

        #region Level load

        /// <summary>
        /// Destroys every object not kept by DontDestroyOnLoad, runs the level's builder, fills the serialized
        /// fields of what it added, then Awake/OnEnable for all of the level and, unless it is the first level
        /// loaded, OnLevelWasLoaded on all objects.
        /// </summary>
        internal static void LoadLevelNow(int level)
        {
            DestroyAll(true);
            Application._loadedLevel = level;
            LevelBuild build = new LevelBuild();
            _build = build;
            _deferDepth++;
            try
            {
                Action builder;
                if (_builders.TryGetValue(level, out builder))
                {
                    Messages.Guard(builder, null);
                }
                else
                {
                    Debug.LogError(string.Format("Level {0} has no builder registered.", level));
                }
                List<Component> added = new List<Component>(build.Added);
                foreach (Component c in added)
                {
                    if (!c._destroyed)
                    {
                        Messages.Guard(() => FillFields(c, 0, build), c);
                    }
                }
            }
            finally
            {
                _build = null;
                EndDefer();
            }
            if (_levelLoaded)
            {
                Broadcast("OnLevelWasLoaded", level, true);
            }
            _levelLoaded = true;
        }

        #endregion

        #region Filling

        /// <summary>
        /// Sets each null serialized field of a level's script as a scene would: a GameObject or component field to
        /// the level's object by that name (below the script first), else to the one object of that type the builder
        /// made (or that a former level kept), else to a blank placeholder child named after the field; art fields to
        /// blank assets; arrays and lists to empty ones; strings to ""; serializable data to new instances. A blank
        /// placeholder's own fields take only what is below it, so that a part the builder did not make stays missing
        /// rather than joined to another object of that name or type.
        /// </summary>
        private static void FillFields(Component c, int depth, LevelBuild build)
        {
            Type type = c.GetType();
            if (IsEngineType(type))
            {
                return;
            }
            foreach (FieldInfo f in SerializedFields(type))
            {
                if (IsEngineType(f.DeclaringType))
                {
                    continue;
                }
                if (f.IsPublic && f.IsDefined(typeof(HideInInspector), true) && !f.IsDefined(typeof(SerializeField), true))
                {
                    continue;
                }
                object current = f.GetValue(c);
                if (current != null)
                {
                    continue;
                }
                object value = FillValue(f.FieldType, f.Name, c, depth, build, 0);
                if (value != null)
                {
                    f.SetValue(c, value);
                }
            }
        }

        private static object FillValue(Type fieldType, string fieldName, Component owner, int depth, LevelBuild build, int dataDepth)
        {
            string name = fieldName.TrimStart('_');
            if (fieldType == typeof(GameObject))
            {
                GameObject named = FindNamed(owner, name, null, build);
                if (named != null)
                {
                    return named;
                }
                return depth < MaxFillDepth ? Placeholder(owner, name, null, depth, build) : null;
            }
            if (typeof(Component).IsAssignableFrom(fieldType))
            {
                GameObject named = FindNamed(owner, name, fieldType, build);
                if (named != null)
                {
                    return named.GetComponent(fieldType);
                }
                Component single = IsPlaceholder(owner._gameObject, build) ? null : FindSingle(fieldType, owner, build);
                if (single != null)
                {
                    return single;
                }
                if (depth >= MaxFillDepth)
                {
                    return null;
                }
                Type concrete = ConcreteType(fieldType);
                if (concrete.IsAbstract || concrete.IsInterface)
                {
                    return null;
                }
                return Placeholder(owner, name, concrete, depth, build);
            }
            if (typeof(Object).IsAssignableFrom(fieldType))
            {
                Object asset = BlankAsset(fieldType);
                if (asset != null)
                {
                    asset.name = name;
                }
                return asset;
            }
            if (fieldType == typeof(string))
            {
                return string.Empty;
            }
            if (fieldType.IsArray)
            {
                return fieldType.GetArrayRank() == 1 ? Array.CreateInstance(fieldType.GetElementType(), 0) : null;
            }
            if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(fieldType);
            }
            if (!fieldType.IsValueType && dataDepth < 4 && IsSerializableType(fieldType) && !IsEngineType(fieldType)
                && fieldType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object data = Activator.CreateInstance(fieldType, true);
                foreach (FieldInfo f in SerializedFields(fieldType))
                {
                    if (f.GetValue(data) == null && !typeof(Object).IsAssignableFrom(f.FieldType) && IsSerializableType(f.FieldType))
                    {
                        object inner = FillValue(f.FieldType, f.Name, owner, depth, build, dataDepth + 1);
                        if (inner != null)
                        {
                            f.SetValue(data, inner);
                        }
                    }
                }
                return data;
            }
            return null;
        }

        /// <summary>
        /// An object of that name (holding the component type, if given): below the owner first, then (unless the
        /// owner is a blank placeholder) among the objects the builder made or a former level kept.
        /// </summary>
        private static GameObject FindNamed(Component owner, string name, Type componentType, LevelBuild build)
        {
            List<GameObject> below = new List<GameObject>();
            CollectHierarchy(owner._gameObject, below);
            foreach (GameObject go in below)
            {
                if (go != owner._gameObject && Matches(go, name, componentType, owner))
                {
                    return go;
                }
            }
            if (IsPlaceholder(owner._gameObject, build))
            {
                return null;
            }
            foreach (GameObject go in LiveObjects())
            {
                if (!IsPlaceholder(go, build) && Matches(go, name, componentType, owner))
                {
                    return go;
                }
            }
            return null;
        }

        private static bool Matches(GameObject go, string name, Type componentType, Component owner)
        {
            if (!string.Equals(go.name, name, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (componentType == null)
            {
                return true;
            }
            Component c = go.GetComponent(componentType);
            return c != null && !ReferenceEquals(c, owner);
        }

        /// <summary>The one component of that type among what the builder made or a former level kept; null when none or several.</summary>
        private static Component FindSingle(Type type, Component owner, LevelBuild build)
        {
            Component found = null;
            foreach (GameObject go in LiveObjects())
            {
                if (IsPlaceholder(go, build))
                {
                    continue;
                }
                foreach (Component c in go._components)
                {
                    if (c._destroyed || ReferenceEquals(c, owner) || !type.IsInstanceOfType(c))
                    {
                        continue;
                    }
                    if (found != null)
                    {
                        return null;
                    }
                    found = c;
                }
            }
            return found;
        }

        private static bool IsPlaceholder(GameObject go, LevelBuild build)
        {
            for (Transform t = go._transform; t != null; t = t._parent)
            {
                if (build.Placeholders.Contains(t._gameObject))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>A blank child named after the field, holding the component (if any); its own fields are filled one level deeper.</summary>
        private static object Placeholder(Component owner, string name, Type componentType, int depth, LevelBuild build)
        {
            GameObject child = componentType == typeof(RectTransform) ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            build.Placeholders.Add(child);
            child._transform._parent = owner._gameObject._transform;
            owner._gameObject._transform._children.Add(child._transform);
            if (componentType == null)
            {
                return child;
            }
            Component result;
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                result = child._transform;
            }
            else
            {
                result = AddComponent(child, componentType);
            }
            foreach (Component c in child._components.ToArray())
            {
                FillFields(c, depth + 1, build);
            }
            return result;
        }

        /// <summary>A blank asset of an art type (Material, Texture2D, AudioClip, Mesh, Sprite); null for other types.</summary>
        internal static Object BlankAsset(Type type)
        {
            if (type == typeof(Texture))
            {
                type = typeof(Texture2D);
            }
            if (type != typeof(Material) && type != typeof(Texture2D) && type != typeof(AudioClip) && type != typeof(Mesh) && type != typeof(Sprite))
            {
                return null;
            }
            return (Object)NewBlank(type);
        }

        /// <summary>An instance made with the constructor that takes fewest arguments (numbers 2, the rest default).</summary>
        internal static object NewBlank(Type type)
        {
            ConstructorInfo best = null;
            foreach (ConstructorInfo ctor in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (best == null || ctor.GetParameters().Length < best.GetParameters().Length)
                {
                    best = ctor;
                }
            }
            if (best == null)
            {
                return null;
            }
            ParameterInfo[] ps = best.GetParameters();
            object[] args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                Type p = ps[i].ParameterType;
                if (p == typeof(int))
                {
                    args[i] = 2;
                }
                else if (p.IsValueType)
                {
                    args[i] = Activator.CreateInstance(p);
                }
            }
            return best.Invoke(args);
        }

        #endregion
    }
}
