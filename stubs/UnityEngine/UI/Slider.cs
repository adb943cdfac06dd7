// Stand-in for the Unity engine's UI Slider: holds a value kept within [minValue, maxValue].
namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        private float current;

        public float minValue { get; } = 0f;
        public float maxValue { get; } = 1f;

        public float value
        {
            get { return current; }
            set { current = Mathf.Clamp(value, minValue, maxValue); }
        }
    }
}
