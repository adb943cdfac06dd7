// Stand-in for the Unity engine's EventSystem: current is the first enabled one, or null when the scene has none.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        public static EventSystem current { get { return enabledSystems.Count > 0 ? enabledSystems[0] : null; } }

        private void OnEnable()
        {
            enabledSystems.Add(this);
        }

        private void OnDisable()
        {
            enabledSystems.Remove(this);
        }
    }
}
