// Stand-in for SimpleJSON: JSON.Parse and its node classes, the parsing handed on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    /// <summary>
    /// Empty in this stub, unlike SimpleJSON, whose JSONNode has string and int indexers and Value,
    /// AsInt, AsFloat and AsBool.
    /// </summary>
    public abstract class JSONNode { }

    public class JSONClass : JSONNode
    {
        internal readonly List<KeyValuePair<string, JSONNode>> items = new List<KeyValuePair<string, JSONNode>>();
        public IEnumerable<KeyValuePair<string, JSONNode>> ChildsKvp { get { return items; } }
    }

    public class JSONArray : JSONNode
    {
        internal readonly List<JSONNode> items = new List<JSONNode>();
        public int Count { get { return items.Count; } }
        public JSONNode this[int aIndex] { get { return items[aIndex]; } }
    }

    // A string, number, bool or null, kept as its text (numbers as written, in invariant form).
    public class JSONData : JSONNode
    {
        public JSONData(string aData) { Value = aData; }
        public string Value { get; private set; }
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            using (var reader = new JsonTextReader(new StringReader(aJSON)) { FloatParseHandling = FloatParseHandling.Decimal, DateParseHandling = DateParseHandling.None })
                return Node(JToken.ReadFrom(reader));
        }

        static JSONNode Node(JToken token)
        {
            if (token is JObject o)
            {
                var c = new JSONClass();
                foreach (var p in o.Properties()) c.items.Add(new KeyValuePair<string, JSONNode>(p.Name, Node(p.Value)));
                return c;
            }
            if (token is JArray a)
            {
                var r = new JSONArray();
                foreach (var t in a) r.items.Add(Node(t));
                return r;
            }
            object v = ((JValue)token).Value;
            if (v == null) return new JSONData("null");
            if (v is bool b) return new JSONData(b ? "true" : "false");
            return new JSONData(v is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : v.ToString());
        }
    }
}
