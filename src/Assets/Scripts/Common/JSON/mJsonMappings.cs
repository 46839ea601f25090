using System.Collections.Generic;
using System.Text.Json;

namespace Assets.Scripts.Common.JSON
{
    /// <summary>
    /// The keys and values of one JSON object, read and written by an mJsonObject.
    /// </summary>
    public class mJsonMappings
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public void Set(string key, object value)
        {
            Values[key] = value;
        }

        public T Get<T>(string key)
        {
            return Get(key, default(T));
        }

        /// <summary>
        /// The value of the key as a T, or the default value when the key is absent or null.
        /// </summary>
        public T Get<T>(string key, T defaultValue)
        {
            object value;
            if (!Values.TryGetValue(key, out value) || value == null)
            {
                return defaultValue;
            }

            if (value is JsonElement)
            {
                var element = (JsonElement)value;
                return element.ValueKind == JsonValueKind.Null ? defaultValue : mJson.ToValue<T>(element);
            }

            return (T)value;
        }
    }
}
