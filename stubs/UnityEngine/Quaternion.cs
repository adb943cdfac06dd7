// Stand-in for the Unity engine's Quaternion: a rotation; the game only uses identity, so no components are kept.
namespace UnityEngine
{
    public struct Quaternion
    {
        public static Quaternion identity { get { return new Quaternion(); } }
    }
}
