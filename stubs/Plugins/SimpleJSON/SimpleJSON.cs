// Stand-in for SimpleJSON, handing on to Newtonsoft's JToken: a node wraps a token; a missing key or index gives a node
// that == null (as SimpleJSON's lazy creator and JSON null do) whose Value is "" and As* give 0/false.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        // Text that is not JSON parses to null, as SimpleJSON gives no node for it.
        public static JSONNode Parse(string aJSON)
        {
            try
            {
                using (JsonTextReader r = new JsonTextReader(new StringReader(aJSON ?? "")) { DateParseHandling = DateParseHandling.None })
                {
                    JToken t = JToken.Load(r);
                    return t is JContainer ? JSONNode.Wrap(t) : null;
                }
            }
            catch (JsonException) { return null; }
        }
    }

    public class JSONNode : IEnumerable<JSONNode>
    {
        internal readonly JToken _token;   // null: a missing key
        internal JSONNode(JToken aToken) { _token = aToken; }
        /// <summary>
        /// Objects and plain values stay JSONNode here, while SimpleJSON gives them classes of
        /// their own.
        /// </summary>
        internal static JSONNode Wrap(JToken t) => t is JArray ? new JSONArray(t) : new JSONNode(t);

        /// <summary>
        /// These indexers only read, unlike SimpleJSON's, which can also be assigned to add or
        /// replace an item.
        /// </summary>
        public JSONNode this[string aKey] => _token is JObject o && o.TryGetValue(aKey, out JToken t) ? Wrap(t) : new JSONNode(null);
        public JSONNode this[int aIndex] => _token is JArray a && aIndex >= 0 && aIndex < a.Count ? Wrap(a[aIndex]) : new JSONNode(null);
        public int Count => (_token as JContainer)?.Count ?? 0;

        public bool IsArray => _token is JArray;
        public bool IsNumber => _token?.Type == JTokenType.Integer || _token?.Type == JTokenType.Float;
        public bool IsBoolean => _token?.Type == JTokenType.Boolean;
        public JSONArray AsArray => this as JSONArray;

        public string Value => _token is JValue v && v.Value != null ? (v.Type == JTokenType.Boolean ? ((bool)v ? "true" : "false") : System.Convert.ToString(v.Value, CultureInfo.InvariantCulture))
            : _token?.Type == JTokenType.Null ? "null" : "";
        public double AsDouble => IsNumber ? (double)_token : double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
        public int AsInt => (int)AsDouble;
        public float AsFloat => (float)AsDouble;
        public bool AsBool => IsBoolean ? (bool)_token : bool.TryParse(Value, out bool b) ? b : Value != "";

        // Arrays give their items, objects their values.
        public IEnumerator<JSONNode> GetEnumerator() => ((_token as JContainer)?.Children() ?? Enumerable.Empty<JToken>())
            .Select(t => Wrap(t is JProperty p ? p.Value : t)).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => _token?.ToString(Formatting.None) ?? "";
        /// <summary>
        /// Nodes wrapping the same token are equal, since each indexer call here makes a new node.
        /// SimpleJSON compares nodes by reference and returns the stored child each time.
        /// </summary>
        public override bool Equals(object obj) => obj is JSONNode n && (ReferenceEquals(n, this) || n._token != null && ReferenceEquals(n._token, _token));
        public override int GetHashCode() => _token?.GetHashCode() ?? 0;

        static bool NullLike(object o) => o is null || o is JSONNode n && (n._token == null || n._token.Type == JTokenType.Null);
        public static bool operator ==(JSONNode a, object b) => NullLike(a) && NullLike(b) || !NullLike(a) && a.Equals(b);
        public static bool operator !=(JSONNode a, object b) => !(a == b);

        public static implicit operator string(JSONNode d) => d == null ? null : d.Value;
        public static implicit operator int(JSONNode d) => d == null ? 0 : d.AsInt;
        public static implicit operator float(JSONNode d) => d == null ? 0 : d.AsFloat;
        public static implicit operator bool(JSONNode d) => d == null ? false : d.AsBool;
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JToken aToken) : base(aToken) { }
    }
}
