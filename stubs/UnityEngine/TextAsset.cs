// Stand-in for the Unity engine's TextAsset: the contents of a file under Resources/.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
    }
}
