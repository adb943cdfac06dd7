// Stand-in for the newer Facebook SDK namespace: the game imports it but uses none of its members.
namespace Facebook.Unity
{
    internal static class FacebookUnity
    {
    }
}
