// Stand-in for the SimpleJSON library: a parsed JSON value; missing keys read as a node equal to null.
using System.Collections;
using System.Globalization;
using System.Text.Json;
using Facebook.MiniJSON;

namespace SimpleJSON
{
    public class JSONNode : IEnumerable
    {
        public virtual JSONNode this[string aKey] { get { return new JSONLazyCreator(); } }
        public virtual string Value { get { return ""; } }
        protected virtual bool IsNull { get { return false; } }

        public int AsInt { get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; } }
        /// <summary>
        /// Text that is not true or false counts as true only when it parses as a nonzero number,
        /// so "yes" gives false here, whereas SimpleJSON counts any non-empty text as true.
        /// </summary>
        public bool AsBool { get { bool v; double d; return bool.TryParse(Value, out v) ? v : double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d != 0; } }
        public JSONArray AsArray { get { return this as JSONArray; } }
        public JSONClass AsObject { get { return this as JSONClass; } }

        public virtual IEnumerator GetEnumerator() { yield break; }

        public static JSONNode Parse(string aJSON)
        {
            JsonElement? root = Json.Parse(aJSON);
            return root == null ? null : From(root.Value);
        }

        static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass obj = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject()) obj.Set(p.Name, From(p.Value));
                    return obj;
                case JsonValueKind.Array:
                    JSONArray arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray()) arr.Add(From(item));
                    return arr;
                case JsonValueKind.String: return new JSONData(e.GetString(), true);
                case JsonValueKind.Null: return new JSONData(null, false);
                default: return new JSONData(e.GetRawText(), false);
            }
        }

        internal static string Quote(string s)
        {
            return Json.Serialize(s);
        }

        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

        public static bool operator ==(JSONNode a, object b) { return ReferenceEquals(a, b) || (b is null && a.IsNull); }
        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }
    }
}
