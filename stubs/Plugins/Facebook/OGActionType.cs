// Stand-in for the Facebook SDK: the action of an app request that carries an object.
namespace Facebook
{
    public enum OGActionType
    {
        Send
    }
}
