// Stand-in for the Unity engine's Coroutine: a running IEnumerator of a MonoBehaviour, stepped by EngineHost.
using System.Collections;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;

        // What the coroutine waits for before its next step.
        internal int resumeFrame;
        internal float resumeTime;
        internal bool endOfFrame;
        internal Coroutine waitingOn;
        internal Coroutine waiter;
        internal CustomYieldInstruction custom;
    }
}
