using System.Collections;

namespace LitJson
{
    /// <summary>
    /// Lenient readers for JsonData objects: a missing key or a value of another type gives the
    /// default instead of throwing.
    /// </summary>
    public static class JsonExtension
    {
        /// <summary>
        /// True when data is a JSON object holding key.
        /// </summary>
        public static bool ContainsKey(this JsonData data, string key)
        {
            return data != null && data.IsObject && ((IDictionary)data).Contains(key);
        }

        /// <summary>
        /// The int at key; 0 when absent or not an int.
        /// </summary>
        public static int ParseInt(this JsonData data, string key)
        {
            if (!ContainsKey(data, key))
            {
                return 0;
            }
            JsonData value = data[key];
            if (value == null)
            {
                return 0;
            }
            if (value.IsInt)
            {
                return (int)value;
            }
            return 0;
        }

        /// <summary>
        /// The string at key (a number or bool in its JSON text); defaultValue when absent or null.
        /// </summary>
        public static string ParseString(this JsonData data, string key, string defaultValue = null)
        {
            if (!ContainsKey(data, key))
            {
                return defaultValue;
            }
            JsonData value = data[key];
            if (value == null)
            {
                return defaultValue;
            }
            if (value.IsString)
            {
                return (string)value;
            }
            return value.ToJson();
        }
    }
}
