// Stand-in for SimpleJSON: a small JSON node API handing on to System.Text.Json, with only the
// members this project calls. A missing key gives an empty node: Value "", AsInt 0, false.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            using (JsonDocument document = JsonDocument.Parse(text))
            {
                return JSONNode.From(document.RootElement);
            }
        }
    }

    public class JSONNode
    {
        private readonly string _value;

        public JSONNode(string value = null)
        {
            _value = value;
        }

        public virtual JSONNode this[string key] => new JSONNode();

        public string Value => _value ?? "";

        public int AsInt => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0;

        /// <summary>
        /// Only "true" or "false", in any case, count as true or false here; SimpleJSON's AsBool
        /// also makes any other non-empty value, such as "1", true.
        /// </summary>
        public bool AsBool => bool.TryParse(Value, out bool b) && b;

        public JSONArray AsArray => this as JSONArray ?? new JSONArray();

        public static implicit operator string(JSONNode node) => node?.Value;

        public static implicit operator int(JSONNode node) => node?.AsInt ?? 0;

        public static implicit operator bool(JSONNode node) => node?.AsBool ?? false;

        internal static JSONNode From(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JSONObject();
                    foreach (JsonProperty property in element.EnumerateObject()) obj.Items[property.Name] = From(property.Value);
                    return obj;
                case JsonValueKind.Array:
                    var array = new JSONArray();
                    foreach (JsonElement item in element.EnumerateArray()) array.Items.Add(From(item));
                    return array;
                case JsonValueKind.String:
                    return new JSONNode(element.GetString());
                case JsonValueKind.Null:
                    // A JSON null gives a node whose Value is "", whereas SimpleJSON gives a null
                    // node whose Value is "null".
                    return new JSONNode();
                default:
                    return new JSONNode(element.GetRawText());
            }
        }
    }

    public class JSONObject : JSONNode
    {
        internal readonly Dictionary<string, JSONNode> Items = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key] => Items.TryGetValue(key, out JSONNode node) ? node : new JSONNode();
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        internal readonly List<JSONNode> Items = new List<JSONNode>();

        public IEnumerator<JSONNode> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
