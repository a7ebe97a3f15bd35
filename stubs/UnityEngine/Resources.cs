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
                foreach (FieldInfo f in World.SerializedFields(objectType))
                {
                    members.Add(f);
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
