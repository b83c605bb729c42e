// Stand-in for SimpleJSON's JSONNode (library, not available here): a node hands on to a
// Newtonsoft.Json JToken. Parse reads any JSON value; objects come back as JSONObject and arrays
// as JSONArray. A missing key or index gives null.
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly JToken token;

        internal JSONNode(JToken token) { this.token = token ?? JValue.CreateNull(); }

        internal static JSONNode Wrap(JToken token)
        {
            if (token == null) return null;
            if (token is JObject) return new JSONObject((JObject)token);
            if (token is JArray) return new JSONArray((JArray)token);
            return new JSONNode(token);
        }

        public static JSONNode Parse(string aJSON)
        {
            if (aJSON == null) throw new ArgumentNullException("aJSON");
            using (var reader = new JsonTextReader(new System.IO.StringReader(aJSON)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
                return Wrap(JToken.ReadFrom(reader));
        }

        /// <summary>
        /// A missing key, or a node that is not an object, gives plain null here. SimpleJSON
        /// returns a lazy-creator node that only compares equal to null, so reading .Value or
        /// .AsInt from it gives an empty or zero result instead of throwing. This indexer also has
        /// no setter, unlike SimpleJSON's.
        /// </summary>
        public JSONNode this[string aKey]
        {
            get
            {
                var obj = token as JObject;
                JToken value;
                return obj != null && aKey != null && obj.TryGetValue(aKey, out value) ? Wrap(value) : null;
            }
        }

        public JSONNode this[int aIndex]
        {
            get
            {
                var arr = token as JArray;
                // An index out of range gives plain null here, where SimpleJSON's array returns a
                // lazy-creator node.
                if (arr != null) return aIndex >= 0 && aIndex < arr.Count ? Wrap(arr[aIndex]) : null;
                var obj = token as JObject;
                if (obj != null && aIndex >= 0 && aIndex < obj.Count)
                {
                    int i = 0;
                    foreach (JProperty p in obj.Properties()) if (i++ == aIndex) return Wrap(p.Value);
                }
                return null;
            }
        }

        public int Count
        {
            get
            {
                if (token is JArray) return ((JArray)token).Count;
                if (token is JObject) return ((JObject)token).Count;
                return 0;
            }
        }

        /// <summary>A string as it is; a number or bool as JSON writes it; "null" for null; "" for an object or array.</summary>
        public string Value
        {
            get
            {
                switch (token.Type)
                {
                    case JTokenType.String: return (string)token;
                    case JTokenType.Null: return "null";
                    case JTokenType.Object:
                    case JTokenType.Array: return "";
                    case JTokenType.Boolean: return (bool)token ? "true" : "false";
                    default: return token.ToString(Formatting.None);
                }
            }
        }

        public double AsDouble
        {
            get
            {
                double v;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0;
            }
        }
        public int AsInt { get { return (int)AsDouble; } }
        public bool AsBool
        {
            get
            {
                bool v;
                return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value);
            }
        }

        /// <summary>Compact JSON text.</summary>
        public override string ToString() { return token.ToString(Formatting.None); }
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JArray array) : base(array) { }
    }

    public class JSONObject : JSONNode
    {
        internal JSONObject(JObject obj) : base(obj) { }
    }
}
