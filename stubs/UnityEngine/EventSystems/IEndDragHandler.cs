// Stand-in for the Unity engine's IEndDragHandler: a marker here, as no drag events are sent.
namespace UnityEngine.EventSystems
{
    public interface IEndDragHandler : IEventSystemHandler
    {
    }
}
