// Stand-in for the Facebook SDK: called when FB.Init has finished.
namespace Facebook
{
    public delegate void InitDelegate();
}
