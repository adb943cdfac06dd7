// Stand-in for the Unity engine's SystemLanguage: the device languages the game has texts for.
namespace UnityEngine
{
    public enum SystemLanguage
    {
        English,
        Russian
    }
}
