// Stand-in for fastJSON: hands on to System.Text.Json, public fields included, indented.
using System.Text.Json;

namespace fastJSON
{
    public class JSONParameters
    {
    }

    public static class JSON
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        /// <summary>
        /// The parameters are ignored here; real fastJSON applies them.
        /// </summary>
        public static string ToNiceJSON(object obj, JSONParameters param) => JsonSerializer.Serialize(obj, obj.GetType(), Options);

        public static T ToObject<T>(string json, JSONParameters param) => JsonSerializer.Deserialize<T>(json, Options);
    }
}
