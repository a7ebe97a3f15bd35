// Stand-in for the Unity engine: the calls of script messages (Awake, Update, SendMessage targets...) by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UnityStandIn
{
    /// <summary>
    /// Finds and calls script methods by name, public or not, as Unity's messages do. Exceptions thrown by a
    /// script are logged and do not stop the caller.
    /// </summary>
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> _cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        /// <summary>The methods of that name on the type and its bases (most derived first), up to the engine's script bases.</summary>
        public static MethodInfo[] Find(Type type, string name)
        {
            lock (_cache)
            {
                Dictionary<string, MethodInfo[]> byName;
                if (!_cache.TryGetValue(type, out byName))
                {
                    byName = new Dictionary<string, MethodInfo[]>();
                    _cache[type] = byName;
                }
                MethodInfo[] found;
                if (!byName.TryGetValue(name, out found))
                {
                    List<MethodInfo> list = new List<MethodInfo>();
                    HashSet<string> seen = new HashSet<string>();
                    for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                    {
                        foreach (MethodInfo m in t.GetMethods(Flags))
                        {
                            if (m.Name != name || m.IsGenericMethodDefinition)
                            {
                                continue;
                            }
                            ParameterInfo[] ps = m.GetParameters();
                            string key = ps.Length == 1 ? ps[0].ParameterType.FullName : ps.Length.ToString();
                            if (seen.Add(key))
                            {
                                list.Add(m);
                            }
                        }
                    }
                    found = list.ToArray();
                    byName[name] = found;
                }
                return found;
            }
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(UnityEngine.Object)
                || t == typeof(ScriptableObject) || t == typeof(object);
        }

        /// <summary>The parameterless method of that name, or null.</summary>
        public static MethodInfo FindParameterless(Type type, string name)
        {
            foreach (MethodInfo m in Find(type, name))
            {
                if (m.GetParameters().Length == 0)
                {
                    return m;
                }
            }
            return null;
        }

        /// <summary>Calls the parameterless method of that name if the target has one; answers what it returned.</summary>
        public static object Call(object target, string name)
        {
            MethodInfo m = FindParameterless(target.GetType(), name);
            return m == null ? null : Invoke(m, target, null);
        }

        /// <summary>Calls the method of that name with the argument (or with none when it takes none).</summary>
        public static bool CallWithArgument(object target, string name, object argument)
        {
            MethodInfo best = null;
            foreach (MethodInfo m in Find(target.GetType(), name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && Accepts(ps[0].ParameterType, argument))
                {
                    best = m;
                    break;
                }
                if (ps.Length == 0 && best == null)
                {
                    best = m;
                }
            }
            if (best == null)
            {
                return false;
            }
            // A method that is a coroutine is started as one, as Unity's messages do.
            IEnumerator routine = Invoke(best, target, best.GetParameters().Length == 1 ? new object[] { argument } : null) as IEnumerator;
            if (routine != null && target is MonoBehaviour)
            {
                ((MonoBehaviour)target).StartCoroutine(routine);
            }
            return true;
        }

        /// <summary>SendMessage to every script of the object; true when at least one had the method.</summary>
        public static bool Send(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go._components.ToArray())
            {
                if (c is MonoBehaviour && !c._destroyed)
                {
                    received |= CallWithArgument(c, name, value);
                }
            }
            return received;
        }

        /// <summary>The IEnumerator returned by the named method (StartCoroutine by name), or null.</summary>
        public static IEnumerator CallForEnumerator(MonoBehaviour target, string name, object value)
        {
            foreach (MethodInfo m in Find(target.GetType(), name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (!typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
                {
                    continue;
                }
                if (ps.Length == 0)
                {
                    return (IEnumerator)Invoke(m, target, null);
                }
                if (ps.Length == 1 && Accepts(ps[0].ParameterType, value))
                {
                    return (IEnumerator)Invoke(m, target, new object[] { value });
                }
            }
            return null;
        }

        /// <summary>A bound delegate for a per-frame message (Update, LateUpdate), or null.</summary>
        public static Action Bind(object target, string name)
        {
            MethodInfo m = FindParameterless(target.GetType(), name);
            if (m == null)
            {
                return null;
            }
            if (m.ReturnType == typeof(void))
            {
                return (Action)m.CreateDelegate(typeof(Action), target);
            }
            return () => Invoke(m, target, null);
        }

        private static bool Accepts(Type parameterType, object argument)
        {
            if (argument == null)
            {
                return !parameterType.IsValueType || Nullable.GetUnderlyingType(parameterType) != null;
            }
            return parameterType.IsInstanceOfType(argument);
        }

        private static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                if (args == null && m.GetParameters().Length == 1)
                {
                    ParameterInfo p = m.GetParameters()[0];
                    args = new object[] { p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null };
                }
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target as UnityEngine.Object);
                return null;
            }
        }

        /// <summary>Runs a script callback, logging what it throws.</summary>
        public static void Guard(Action action, UnityEngine.Object context)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e, context);
            }
        }
    }
}
