// Stand-in for Unity's JsonUtility (UnityEngine): JSON of an object's fields.
using System;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Reads and writes JSON over the public fields of an object.</summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>The object read from the JSON; default for an empty text; ArgumentException for bad JSON.</summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return default;
            }
            try
            {
                return JsonSerializer.Deserialize<T>(json, options);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
    }
}
