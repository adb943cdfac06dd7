// Stand-in for the Unity engine's YieldInstruction: base of what a coroutine may yield.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
