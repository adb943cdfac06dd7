// The start: plays the engine's part (see Host), then runs the frame loop until the game quits or the time is up.
// Usage: Example [seconds of game time, default 120]
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 120f;
        Host.Start();
        EngineHost.Run(seconds);
    }
}
