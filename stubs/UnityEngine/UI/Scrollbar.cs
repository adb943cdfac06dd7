// Stand-in for the Unity engine's UI Scrollbar: holds the handle size as a fraction of the track.
namespace UnityEngine.UI
{
    public class Scrollbar : MonoBehaviour
    {
        public float size { get; set; }
    }
}
