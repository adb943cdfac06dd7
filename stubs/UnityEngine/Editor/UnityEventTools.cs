// Stand-in for the Unity editor's UnityEventTools: how the editor sets a persistent call on an event, for the start,
// which plays the editor's part in wiring the scenes' and prefabs' buttons.
using UnityEngine.Events;

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        /// <summary>The call's target, an engine object, and its method become a persistent call of the event.</summary>
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call)
        {
            unityEvent.AddPersistentCall((UnityEngine.Object)call.Target, call.Method);
        }
    }
}
