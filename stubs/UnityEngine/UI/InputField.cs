// Stand-in for the Unity engine's UI InputField: changing text invokes onValueChange with the new text.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : MonoBehaviour
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string current = "";

        public OnChangeEvent onValueChange { get; } = new OnChangeEvent();

        public string text
        {
            get { return current; }
            set
            {
                string newText = value ?? "";
                if (current == newText)
                    return;
                current = newText;
                onValueChange.Invoke(current);
            }
        }
    }
}
