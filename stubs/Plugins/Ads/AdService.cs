// Stand-in for the rewarded-video ad service: a video is always ready and every show is watched to the end.
using System;

public static class AdService
{
    public static bool IsReady()
    {
        return true;
    }

    /// <summary>Plays the video, then reports whether it was watched to the end.</summary>
    public static void Show(Action<bool> onFinished)
    {
        onFinished(true);
    }
}
