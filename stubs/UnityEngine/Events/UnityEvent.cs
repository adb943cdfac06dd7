// Stand-in for the Unity engine's UnityEvent: a list of listeners called in order by Invoke.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        /// <summary>Removes every registration of call.</summary>
        public void RemoveListener(UnityAction call) { listeners.RemoveAll(l => l.Equals(call)); }

        public void RemoveAllListeners() { listeners.Clear(); }

        /// <summary>Calls the listeners registered when Invoke starts; a listener may add or remove listeners.</summary>
        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToArray())
                listener();
        }
    }
}
