// Stand-in for the Unity engine's Canvas: the root of a UI tree; holds its camera.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }
}
