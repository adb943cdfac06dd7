// Stand-in for the Unity engine's IDragHandler: a marker here, as no drag events are sent.
namespace UnityEngine.EventSystems
{
    public interface IDragHandler : IEventSystemHandler
    {
    }
}
