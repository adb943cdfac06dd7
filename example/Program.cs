// The start: plays the engine's part. It creates what the first scene holds and the prefabs the boot loads,
// then runs the frame loop; GameControl boots the game itself. Usage: Example [seconds of game time, default 120]
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 120f;

        GameObject analytics = new GameObject("GAv3");
        EngineHost.RegisterPrefab("Prefabs/GoogleAnalytics/GAv3", analytics);
        analytics.AddComponent<GoogleAnalyticsV3>();

        GameObject canvas = new GameObject("OverlayCanvas");
        canvas.tag = "OverlayCanvas";
        canvas.AddComponent<Canvas>();

        new GameObject("GameControl").AddComponent<GameControl>();
        EngineHost.Run(seconds);
    }
}
