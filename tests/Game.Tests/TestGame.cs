using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Assets.Scripts.UI.General;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh game on the engine stand-in: its own data folder and an in-process game server stand-in, started the way
/// the example starts it (Host.Start, then GameControl boots the game).
/// </summary>
public sealed class TestGame : IDisposable
{
    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
    public GameServerHost Server { get; private set; }
    readonly int port;

    public TestGame()
    {
        Clear();
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        StartServer();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.Url);
    }

    /// <summary>The server stand-in on the port, keeping its state in the data folder's server.json, as the start's.</summary>
    void StartServer()
    {
        Server = new GameServerHost(port, Path.Combine(AppContext.BaseDirectory, "Config"), Path.Combine(DataPath, "server.json"));
        Server.Start();
    }

    /// <summary>Stops the server and starts another on its state file, as start.sh does between two starts.</summary>
    public void RestartServer()
    {
        Server.Dispose();
        StartServer();
    }

    /// <summary>
    /// Boots a player to the village (tutorialDone marks the tutorial as done first, as a returning player has it)
    /// and closes the day's league reward that the first start of a day shows, as the player does.
    /// </summary>
    public void Boot(bool tutorialDone = true)
    {
        if (tutorialDone)
            PlayerPrefs.SetInt("TutorialIsDone", 1);
        Host.Start();
        Assert.True(Run(() => GameControl.Exist && GameControl.Instance.State == GameState.LOADED
            && Application.loadedLevelName == Constants.SceneName.VILLAGE, 120), "the game did not reach the village");
        EngineHost.Step();
        LeagueView daily = UnityEngine.Object.FindObjectOfType<LeagueView>();
        if (daily != null)
        {
            daily.GetComponent<BorderlessPanel>().closeButton.onClick.Invoke();
            Run(() => false, 0.1f);
        }
    }

    /// <summary>
    /// Stops the game and starts it again on the same server, as a second start does: on the same data folder, or (player
    /// named) on that player's own, as another device.
    /// </summary>
    public void Restart(bool tutorialDone = true, string player = null)
    {
        Clear();
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", player == null ? DataPath : Path.Combine(DataPath, player));
        Boot(tutorialDone);
    }

    public bool Run(Func<bool> done, float gameSeconds = 30) => EngineHost.RunUntil(done, gameSeconds);

    public void Dispose()
    {
        Clear();
        Server.Dispose();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }

    /// <summary>
    /// Destroys every object and forgets every manager singleton, the dialog stack and what the Facebook stand-in holds in
    /// memory (statics outlive the objects; an end of the program loses them).
    /// </summary>
    static void Clear()
    {
        EngineHost.Reset();
        foreach (FieldInfo field in typeof(FB).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            if (field.IsInitOnly)
                field.FieldType.GetMethod("Clear")?.Invoke(field.GetValue(null), null);
            else
                field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        foreach (FieldInfo field in typeof(ModalPanel).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            if (field.GetValue(null) is Stack<ModalPanel> stack)
                stack.Clear();
            else
                field.SetValue(null, null);
        foreach (Type type in typeof(GameControl).Assembly.GetTypes())
        {
            if (type.IsAbstract || type.BaseType == null || !type.BaseType.IsGenericType
                || type.BaseType.GetGenericTypeDefinition() != typeof(AManager<>))
                continue;
            foreach (FieldInfo field in type.BaseType.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        }
    }
}
