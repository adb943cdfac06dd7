// Stand-in for the Unity engine's AnalyticsResult: the outcome of an analytics call.
namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }
}
