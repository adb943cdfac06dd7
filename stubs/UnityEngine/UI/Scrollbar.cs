// Stand-in for the Unity engine's UI Scrollbar: holds the handle size as a fraction of the track.
namespace UnityEngine.UI
{
    public class Scrollbar : MonoBehaviour
    {
        private float handleSize = 0.2f;

        /// <summary>Clamped to [0, 1].</summary>
        public float size
        {
            get { return handleSize; }
            set { handleSize = Mathf.Clamp01(value); }
        }
    }
}
