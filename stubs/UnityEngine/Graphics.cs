// Stand-in for the Unity engine's Graphics: there is no GPU here, so nothing is drawn.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat)
        {
        }
    }
}
