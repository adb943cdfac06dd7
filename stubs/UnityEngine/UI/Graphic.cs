// Stand-in for the Unity engine's UI Graphic: the tint and material of a UI element; nothing is drawn.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; }

        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
    }
}
