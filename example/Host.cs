// The engine's part of the start: what the first scene holds and the prefabs the boot loads. Scenes and prefabs
// are engine content that is not written; this builds the plain objects the game's code looks up in them.
using UnityEngine;

public static class Host
{
    /// <summary>Creates the first scene's objects; GameControl then boots the game.</summary>
    public static void Start()
    {
        GameObject analytics = new GameObject("GAv3");
        EngineHost.RegisterPrefab("Prefabs/GoogleAnalytics/GAv3", analytics);
        analytics.AddComponent<GoogleAnalyticsV3>();

        GameObject canvas = new GameObject("OverlayCanvas");
        canvas.tag = "OverlayCanvas";
        canvas.AddComponent<Canvas>();

        new GameObject("GameControl").AddComponent<GameControl>();
    }
}
