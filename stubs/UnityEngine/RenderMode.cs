// Stand-in for the Unity engine's RenderMode: how a canvas is drawn, over the screen or in the world.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        WorldSpace
    }
}
