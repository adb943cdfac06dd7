// Stand-in for the Unity engine's UnityEvent: the calls set in the editor (persistent: a target object and its method,
// kept through Instantiate and RemoveAllListeners) and the listeners added at run time, called in that order by Invoke.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        private readonly List<KeyValuePair<Object, MethodInfo>> persistentCalls = new List<KeyValuePair<Object, MethodInfo>>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        /// <summary>Removes every registration of call.</summary>
        public void RemoveListener(UnityAction call) { listeners.RemoveAll(l => l.Equals(call)); }

        /// <summary>Removes the listeners added at run time; the persistent calls stay.</summary>
        public void RemoveAllListeners() { listeners.Clear(); }

        internal void AddPersistentCall(Object target, MethodInfo method)
        {
            persistentCalls.Add(new KeyValuePair<Object, MethodInfo>(target, method));
        }

        /// <summary>A new event of this type with the persistent calls, their targets mapped (Instantiate's copy).</summary>
        internal UnityEvent CopyPersistentCalls(Func<Object, Object> map)
        {
            UnityEvent copy = (UnityEvent)Activator.CreateInstance(GetType());
            foreach (KeyValuePair<Object, MethodInfo> call in persistentCalls)
                copy.AddPersistentCall(map(call.Key), call.Value);
            return copy;
        }

        /// <summary>
        /// Calls the persistent calls whose target lives, then the listeners registered when Invoke starts; a listener
        /// may add or remove listeners.
        /// </summary>
        public void Invoke()
        {
            foreach (KeyValuePair<Object, MethodInfo> call in persistentCalls.ToArray())
                if (call.Key != null)
                    ((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), call.Key, call.Value))();
            foreach (UnityAction listener in listeners.ToArray())
                listener();
        }
    }
}
