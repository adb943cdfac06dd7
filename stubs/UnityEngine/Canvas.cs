// Stand-in for the Unity engine's Canvas: the root of a UI tree; holds its render mode (over the screen, as a new
// canvas in Unity) and its camera.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
    }
}
