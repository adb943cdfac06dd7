// Stand-in for the SimpleJSON library: what a missing key or index reads as; it equals null.
namespace SimpleJSON
{
    public class JSONLazyCreator : JSONNode
    {
        protected override bool IsNull { get { return true; } }
        public override string ToString() { return ""; }
    }
}
