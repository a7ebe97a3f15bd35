// Stand-in for the Unity engine: Resources, assets shipped beside the program as JSON files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>
    /// Loads assets from the Resources folder beside the program. An asset is `Resources/&lt;path&gt;.json`: the
    /// serialized fields of a ScriptableObject (public ones and [SerializeField] private ones) as a JSON object.
    /// When the caller does not name the type, the object's "m_Script" member names it (full or simple type name).
    /// A JSON object with "m_Components" or "m_Children" is a prefab GameObject instead: "m_Name", "m_IsActive"
    /// (default true), "m_Components" (each: "m_Script" naming the component type, plus its serialized field
    /// values; an engine component also takes its public settable properties, e.g. a Text's "text") and
    /// "m_Children" (GameObjects in the same form). The prefab is in no scene: it never wakes, updates or shows,
    /// and FindObjectOfType does not see it; only what Instantiate makes of it lives.
    /// No file, no asset: Load answers null, as Unity does for a missing asset.
    /// </summary>
    public sealed class Resources
    {
        private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            ContractResolver = new SerializedFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        };

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>The asset at path (loaded once; later loads answer the same object), or null.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('\\', '/') + ".json");
            string key = file + "|" + systemTypeInstance.FullName;
            Object cached;
            if (_loaded.TryGetValue(key, out cached) && cached != null)
            {
                return cached;
            }
            if (!File.Exists(file))
            {
                return null;
            }
            JObject json = JObject.Parse(File.ReadAllText(file));
            if (json["m_Components"] != null || json["m_Children"] != null)
            {
                return LoadPrefab(json, path, systemTypeInstance, key);
            }
            Type type = systemTypeInstance;
            if (type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                JToken script = json["m_Script"];
                type = script == null ? null : World.FindType((string)script);
                if (type == null || !systemTypeInstance.IsAssignableFrom(type) || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
                {
                    Debug.LogWarning(string.Format("Resources.Load: {0} names no ScriptableObject type of {1} (m_Script).", path, systemTypeInstance.Name));
                    return null;
                }
            }
            ScriptableObject asset = (ScriptableObject)Activator.CreateInstance(type, true);
            JToken assetName = json["m_Name"];
            asset.name = assetName != null ? (string)assetName : Path.GetFileName(path);
            json.Remove("m_Script");
            json.Remove("m_Name");
            JsonConvert.PopulateObject(json.ToString(), asset, _settings);
            Messages.Call(asset, "Awake");
            Messages.Call(asset, "OnEnable");
            _loaded[key] = asset;
            return asset;
        }

        #region Prefabs

        /// <summary>The prefab described by the JSON (its root GameObject, or the root's component of the asked type), or null.</summary>
        private static Object LoadPrefab(JObject json, string path, Type systemTypeInstance, string key)
        {
            Object asset;
            World._assetDepth++;
            try
            {
                GameObject root = BuildPrefabObject(json, null, Path.GetFileName(path));
                asset = systemTypeInstance.IsAssignableFrom(typeof(GameObject)) ? root
                    : typeof(Component).IsAssignableFrom(systemTypeInstance) ? root.GetComponent(systemTypeInstance) : null;
            }
            finally
            {
                World._assetDepth--;
            }
            if (asset == null)
            {
                Debug.LogWarning(string.Format("Resources.Load: {0} is a prefab, not a {1}.", path, systemTypeInstance.Name));
                return null;
            }
            _loaded[key] = asset;
            return asset;
        }

        /// <summary>One object of a prefab with its components and children (built outside the world).</summary>
        private static GameObject BuildPrefabObject(JObject json, Transform parent, string defaultName)
        {
            JToken name = json["m_Name"];
            GameObject go = new GameObject(name != null ? (string)name : defaultName);
            JToken active = json["m_IsActive"];
            go._activeSelf = active == null || (bool)active;
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            JArray components = json["m_Components"] as JArray;
            if (components != null)
            {
                foreach (JObject entry in components)
                {
                    JToken script = entry["m_Script"];
                    Type type = script == null ? null : World.FindType((string)script);
                    if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                    {
                        Debug.LogWarning(string.Format("Resources.Load: {0} names no component type (m_Script {1}).", World.PathOf(go), script));
                        continue;
                    }
                    Component component = type == typeof(Transform) ? go.transform : go.GetComponent(type) ?? go.AddComponent(type);
                    JObject values = (JObject)entry.DeepClone();
                    values.Remove("m_Script");
                    if (component != null && values.Count > 0)
                    {
                        JsonConvert.PopulateObject(values.ToString(), component, _settings);
                    }
                }
            }
            JArray children = json["m_Children"] as JArray;
            if (children != null)
            {
                foreach (JObject child in children)
                {
                    BuildPrefabObject(child, go.transform, "GameObject");
                }
            }
            return go;
        }

        #endregion

        /// <summary>Nothing to unload here: the operation is done at once.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation(true);
        }

        internal static void Clear()
        {
            _loaded.Clear();
        }

        /// <summary>JSON members are the fields Unity serializes, at any depth.</summary>
        private sealed class SerializedFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                HashSet<string> names = new HashSet<string>();
                foreach (FieldInfo f in World.SerializedFields(objectType))
                {
                    if (names.Add(f.Name))
                    {
                        members.Add(f);
                    }
                }
                if (typeof(Component).IsAssignableFrom(objectType) && objectType.Assembly == typeof(Component).Assembly)
                {
                    // An engine component keeps its values in private fields: a prefab sets them through its public properties.
                    foreach (PropertyInfo p in objectType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                    {
                        if (p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0 && !typeof(Object).IsAssignableFrom(p.PropertyType)
                            && names.Add(p.Name))
                        {
                            members.Add(p);
                        }
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }
    }
}
