// Stand-in for the Unity engine's LogType: the kind of a log message.
namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception
    }
}
