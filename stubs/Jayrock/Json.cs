// Stand-in for Jayrock JSON, which NuGet does not serve: only the members that the Common library
// calls, with the parsing and writing handed on to Newtonsoft.Json.
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Jayrock.Json
{
    public class JsonObject
    {
        readonly JObject obj;

        internal JsonObject(JObject obj) { this.obj = obj; }

        /// <summary>The member's value, or null when there is no member of that name.</summary>
        public object this[string name]
        {
            get { return obj.TryGetValue(name, out JToken token) ? Conversion.JsonConvert.Wrap(token) : null; }
        }

        public JsonArray GetNamesArray()
        {
            return new JsonArray(new JArray(obj.Properties().Select(p => p.Name)));
        }

        /// <summary>The object's JSON text.</summary>
        public override string ToString()
        {
            return obj.ToString(Formatting.None);
        }
    }

    public class JsonArray
    {
        readonly JArray arr;

        internal JsonArray(JArray arr) { this.arr = arr; }

        public int Length
        {
            get { return arr.Count; }
        }

        public object this[int index]
        {
            get { return Conversion.JsonConvert.Wrap(arr[index]); }
        }

        public bool Contains(object value)
        {
            return Enumerable.Range(0, Length).Any(i => Equals(this[i], value));
        }

        public override string ToString()
        {
            return arr.ToString(Formatting.None);
        }
    }
}

namespace Jayrock.Json.Conversion
{
    public static class JsonConvert
    {
        public static string ExportToString(object value)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(value);
        }

        /// <summary>Parses the text; throws when it is no JSON or not of the type asked for.</summary>
        public static T Import<T>(string text)
        {
            // Dates stay text, as they are written in the JSON.
            JsonSerializerSettings settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
            return (T)Wrap(Newtonsoft.Json.JsonConvert.DeserializeObject<JToken>(text, settings));
        }

        internal static object Wrap(JToken token)
        {
            if (token is JObject obj) return new JsonObject(obj);
            if (token is JArray arr) return new JsonArray(arr);
            return ((JValue)token).Value;
        }
    }
}
