// Stand-in for the Unity engine's Font: a font asset; no glyphs are kept.
namespace UnityEngine
{
    public class Font : Object
    {
    }
}
