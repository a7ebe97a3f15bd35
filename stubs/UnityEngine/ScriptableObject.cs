// Stand-in for the Unity engine: ScriptableObject, a data asset outside the scene.
using System;
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>
    /// A data object that lives outside the scene (Resources.Load fills one from JSON).
    /// </summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        /// <summary>A new instance; its Awake and OnEnable run at once.</summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = string.Empty;
            Messages.Call(instance, "Awake");
            Messages.Call(instance, "OnEnable");
            return instance;
        }

        public static ScriptableObject CreateInstance(string className)
        {
            Type type = World.FindType(className);
            return type == null ? null : CreateInstance(type);
        }
    }
}
