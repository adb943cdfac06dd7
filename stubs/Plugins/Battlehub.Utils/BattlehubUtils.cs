// Stand-in for the Battlehub.Utils library: the game imports the namespace but calls none of its members.
namespace Battlehub.Utils
{
    internal static class BattlehubUtils
    {
    }
}
