// Stand-in for the Unity engine's IEventSystemHandler: base of the UI event handler interfaces.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }
}
