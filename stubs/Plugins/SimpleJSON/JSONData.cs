// Stand-in for the SimpleJSON library: a string, number, true, false or null value, kept as text.
namespace SimpleJSON
{
    public class JSONData : JSONNode
    {
        readonly string data;
        readonly bool isString;

        internal JSONData(string aData, bool aIsString)
        {
            data = aData;
            isString = aIsString;
        }

        public override string Value { get { return data; } }
        protected override bool IsNull { get { return data == null; } }
        public override string ToString() { return isString ? Quote(data) : (data ?? "null"); }
    }
}
