// Stand-in for the Facebook SDK's MiniJSON: Serialize and Deserialize handed on to Newtonsoft.Json, with MiniJSON's value types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
    /// <summary>
    /// JSON to and from plain values, as MiniJSON gives them: objects as Dictionary&lt;string, object&gt;, arrays as
    /// List&lt;object&gt;, whole numbers as long, other numbers as double, and string, bool or null.
    /// </summary>
    public static class Json
    {
        #region Methods

        /// <summary>The value of a JSON text, or null when the text is not JSON.</summary>
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }

            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Double;
                    JToken token = JToken.ReadFrom(reader);
                    return ToPlain(token);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// The JSON text of a value: dictionaries as objects, lists as arrays, strings, bools and numbers as
        /// themselves, anything else as its text.
        /// </summary>
        public static string Serialize(object obj)
        {
            return ToToken(obj).ToString(Formatting.None);
        }

        private static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var dictionary = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        dictionary[property.Name] = ToPlain(property.Value);
                    }
                    return dictionary;
                case JTokenType.Array:
                    var list = new List<object>();
                    foreach (JToken item in (JArray)token)
                    {
                        list.Add(ToPlain(item));
                    }
                    return list;
                case JTokenType.Integer:
                    object integer = ((JValue)token).Value;
                    if (integer is BigInteger)
                    {
                        return (double)(BigInteger)integer;
                    }
                    return Convert.ToInt64(integer, CultureInfo.InvariantCulture);
                case JTokenType.Float:
                    return Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture);
                case JTokenType.Boolean:
                    return (bool)((JValue)token).Value;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    object value = ((JValue)token).Value;
                    return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        private static JToken ToToken(object value)
        {
            if (value == null)
            {
                return JValue.CreateNull();
            }
            if (value is string || value is bool || value is char)
            {
                return new JValue(value);
            }
            if (value is float || value is double || value is decimal || value is int || value is uint ||
                value is long || value is ulong || value is short || value is ushort || value is byte || value is sbyte)
            {
                return new JValue(value);
            }

            var dictionary = value as IDictionary;
            if (dictionary != null)
            {
                var obj = new JObject();
                foreach (DictionaryEntry pair in dictionary)
                {
                    obj[pair.Key.ToString()] = ToToken(pair.Value);
                }
                return obj;
            }

            var list = value as IList;
            if (list != null)
            {
                var array = new JArray();
                foreach (object item in list)
                {
                    array.Add(ToToken(item));
                }
                return array;
            }

            return new JValue(value.ToString());
        }

        #endregion
    }
}
