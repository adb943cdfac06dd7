// Stand-in for the Unity engine's RuntimePlatform: the platforms the game tells apart.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer,
        Android,
        WP8Player
    }
}
