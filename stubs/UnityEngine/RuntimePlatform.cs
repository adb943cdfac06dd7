// Stand-in for the Unity engine's RuntimePlatform: the platforms the game tells apart and the desktop ones.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android,
        LinuxPlayer,
        LinuxEditor,
        WP8Player
    }
}
