// Stand-in for the Unity engine's AudioClip: a sound asset; no samples are kept.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}
