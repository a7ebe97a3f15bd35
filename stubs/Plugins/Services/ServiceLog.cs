// Stand-in for the remote services the SDKs and the game send to: the log file where each stand-in writes what it would send.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Writes what a stand-in service would send as one JSON line (time, call, payload) to
/// <c>&lt;persistentDataPath&gt;/services/&lt;service&gt;.log</c>.
/// </summary>
internal static class ServiceLog
{
    /// <summary>How deep a payload's objects are written; deeper ones are written as their text.</summary>
    private const int MaxDepth = 8;

    private static readonly object _lock = new object();

    /// <summary>Folder of the service logs.</summary>
    public static string Folder
    {
        get { return Path.Combine(Application.persistentDataPath, "services"); }
    }

    /// <summary>Path of one service's log.</summary>
    public static string PathOf(string service)
    {
        return Path.Combine(Folder, service + ".log");
    }

    /// <summary>Appends one line for a call of the service with its payload.</summary>
    public static void Write(string service, string call, object payload)
    {
        var entry = new JObject();
        entry["time"] = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
        entry["call"] = call;
        entry["payload"] = ToToken(payload, 0);
        string line = entry.ToString(Formatting.None);

        string path = PathOf(service);
        lock (_lock)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.AppendAllText(path, line + "\n");
        }
    }

    /// <summary>
    /// The payload as JSON: values as they are, enums by name, dictionaries as objects, lists as arrays, engine
    /// values as their text, other objects by their public fields and properties.
    /// </summary>
    private static JToken ToToken(object value, int depth)
    {
        if (value == null)
        {
            return JValue.CreateNull();
        }
        if (value is JToken)
        {
            return (JToken)value;
        }

        Type type = value.GetType();
        if (value is string || value is bool || value is char || value is DateTime || value is DateTimeOffset ||
            value is decimal || value is Guid || value is Uri || type.IsPrimitive)
        {
            return new JValue(value);
        }
        if (type.IsEnum)
        {
            return new JValue(value.ToString());
        }
        if (depth >= MaxDepth || (type.Namespace != null && type.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal)))
        {
            return new JValue(value.ToString());
        }

        var dictionary = value as IDictionary;
        if (dictionary != null)
        {
            var obj = new JObject();
            foreach (DictionaryEntry pair in dictionary)
            {
                obj[Convert.ToString(pair.Key, CultureInfo.InvariantCulture)] = ToToken(pair.Value, depth + 1);
            }
            return obj;
        }

        var list = value as IEnumerable;
        if (list != null)
        {
            var array = new JArray();
            foreach (object item in list)
            {
                array.Add(ToToken(item, depth + 1));
            }
            return array;
        }

        var fields = new JObject();
        foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            fields[field.Name] = ToToken(field.GetValue(value), depth + 1);
        }
        foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!property.CanRead || property.GetIndexParameters().Length > 0)
            {
                continue;
            }
            object propertyValue;
            try
            {
                propertyValue = property.GetValue(value, null);
            }
            catch (Exception e)
            {
                propertyValue = e.GetType().Name;
            }
            fields[property.Name] = ToToken(propertyValue, depth + 1);
        }
        return fields;
    }
}
