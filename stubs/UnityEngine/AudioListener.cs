// Stand-in for the Unity engine's AudioListener: there is no sound output here.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
    }
}
