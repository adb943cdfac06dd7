// Stand-in for the Unity engine's RenderTexture: a render target; no pixels are kept.
namespace UnityEngine
{
    public class RenderTexture : Object
    {
    }
}
