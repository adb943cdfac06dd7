// Stand-in for the Facebook SDK: the answer callback of FB calls.
namespace Facebook
{
    public delegate void FacebookDelegate(FBResult result);
}
