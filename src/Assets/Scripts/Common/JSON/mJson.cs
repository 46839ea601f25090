/*
 * Deserialize parses the text once and sends the root, or each array element, through ToValue. For
 * an mJsonObject type, ToValue fills the object from a map of cloned values. Other types go to the
 * serializer. Serialize first turns mJsonObjects into dictionaries through ToPlain, so the
 * serializer only sees plain values. Both directions share one options instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Assets.Scripts.Common.JSON
{
    /// <summary>
    /// JSON reading and writing (System.Text.Json does the work). Public fields are written and read,
    /// and an mJsonObject writes and reads its own keys.
    /// </summary>
    public static class mJson
    {
        /// <summary>
        /// Fields are included and names match in any case. Numbers may also come quoted: "5" reads
        /// as 5.
        /// </summary>
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            PropertyNameCaseInsensitive = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString
        };

        /// <summary>
        /// Reads a T, or a List&lt;T&gt; when the JSON is an array; default(T) when there is no JSON.
        /// </summary>
        public static object Deserialize<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }

            using (var document = JsonDocument.Parse(json))
            {
                var root = document.RootElement;
                // A top-level array always yields a List<T>, so callers must check which shape
                // came back. An empty array gives an empty list.
                if (root.ValueKind != JsonValueKind.Array)
                {
                    return ToValue<T>(root);
                }

                var list = new List<T>();
                foreach (var item in root.EnumerateArray())
                {
                    list.Add(ToValue<T>(item));
                }
                return list;
            }
        }

        public static string Serialize(object value)
        {
            return JsonSerializer.Serialize(ToPlain(value), options);
        }

        internal static T ToValue<T>(JsonElement element)
        {
            if (typeof(mJsonObject).IsAssignableFrom(typeof(T)))
            {
                // A non-object element, such as null or a number, gives default(T) here.
                if (element.ValueKind != JsonValueKind.Object)
                {
                    return default(T);
                }

                var m = new mJsonMappings();
                foreach (var property in element.EnumerateObject())
                {
                    // Clone keeps each value usable after the document is disposed at the end of
                    // Deserialize.
                    m.Values[property.Name] = property.Value.Clone();
                }

                // This needs a public parameterless constructor. SetFields then reads only the
                // keys it asks for.
                var obj = (mJsonObject)Activator.CreateInstance(typeof(T));
                obj.FromMappings(m);
                return (T)(object)obj;
            }

            return JsonSerializer.Deserialize<T>(element.GetRawText(), options);
        }

        /// <summary>
        /// Turns mJsonObjects (also inside lists) into dictionaries of their keys.
        /// </summary>
        private static object ToPlain(object value)
        {
            var obj = value as mJsonObject;
            if (obj != null)
            {
                var result = new Dictionary<string, object>();
                foreach (var pair in obj.ToMappings().Values)
                {
                    // Values are converted recursively, so a field holding a list of mJsonObjects
                    // becomes a list of dictionaries.
                    result[pair.Key] = ToPlain(pair.Value);
                }
                return result;
            }

            // Strings and dictionaries are enumerable but pass through as they are. Any other
            // sequence becomes a list with its items converted.
            if (value is IEnumerable && !(value is string) && !(value is IDictionary))
            {
                var list = new List<object>();
                foreach (var item in (IEnumerable)value)
                {
                    list.Add(ToPlain(item));
                }
                return list;
            }

            return value;
        }
    }
}
