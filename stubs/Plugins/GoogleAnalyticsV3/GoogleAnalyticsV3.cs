// Stand-in for the Google Analytics plugin: hits are not sent anywhere, only logged.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public void StartSession()
    {
        Debug.Log("[GA] session start");
    }

    public void LogEvent(EventHitBuilder builder)
    {
        Debug.Log("[GA] event " + builder.category + " / " + builder.action + " / " + builder.label + " / " + builder.value);
    }

    public void LogException(string exceptionDescription, bool isFatal)
    {
        Debug.Log("[GA] exception (fatal: " + isFatal + ") " + exceptionDescription);
    }

    public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
    {
        Debug.Log("[GA] timing " + timingCategory + " " + timingInterval + " " + timingName + " " + timingLabel);
    }
}
