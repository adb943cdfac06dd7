// Stand-in for the Unity engine's CustomYieldInstruction: a coroutine yield that waits while keepWaiting is true.
namespace UnityEngine
{
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }
}
