// Stand-in for the Facebook SDK: called when a Facebook dialog hides or shows the game.
namespace Facebook
{
    public delegate void HideUnityDelegate(bool isUnityShown);
}
