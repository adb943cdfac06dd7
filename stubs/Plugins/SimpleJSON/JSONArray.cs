// Stand-in for the SimpleJSON library: a JSON array; foreach yields its JSONNode items.
using System.Collections;
using System.Collections.Generic;

namespace SimpleJSON
{
    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> list = new List<JSONNode>();

        internal void Add(JSONNode aItem)
        {
            list.Add(aItem);
        }

        public override IEnumerator GetEnumerator() { return list.GetEnumerator(); }
        public override string ToString() { return "[" + string.Join(",", list) + "]"; }
    }
}
