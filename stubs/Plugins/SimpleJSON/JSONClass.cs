// Stand-in for the SimpleJSON library: a JSON object; its enumerator yields KeyValuePair<string, JSONNode>.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SimpleJSON
{
    public class JSONClass : JSONNode
    {
        readonly Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();

        /// <summary>
        /// Unlike SimpleJSON, the node for a missing key cannot be assigned to add it.
        /// </summary>
        public override JSONNode this[string aKey] { get { JSONNode n; return dict.TryGetValue(aKey, out n) ? n : new JSONLazyCreator(); } }

        internal void Set(string aKey, JSONNode aItem)
        {
            dict[aKey] = aItem;
        }

        public override IEnumerator GetEnumerator() { return dict.GetEnumerator(); }
        public override string ToString() { return "{" + string.Join(",", dict.Select(p => Quote(p.Key) + ":" + p.Value.ToString())) + "}"; }
    }
}
