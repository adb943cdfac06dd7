// Stand-in for the Unity engine's Touch: one finger's state in a frame.
namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; }
        public Vector2 position { get; }
        public Vector2 deltaPosition { get; }
        public TouchPhase phase { get; }
    }
}
