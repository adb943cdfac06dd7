// Stand-in for the Unity engine's UI ScrollRect: holds the content, scrollbar and scroll positions; nothing scrolls by itself.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content { get; }
        public Scrollbar verticalScrollbar { get; set; }
        public float horizontalNormalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; }
    }
}
