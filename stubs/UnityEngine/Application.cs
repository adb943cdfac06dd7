// Stand-in for the Unity engine's Application: scenes, quitting, platform facts and the log event.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        // The build's scene list; the first one is loaded at start. Other names are added when loaded.
        static readonly List<string> scenes = new List<string> { "LoadScene", "SceneLoaderScene", "VillageScene", "StoryLineScene",
            "DistrictMetisScene", "BattleScene", "BotVSBotBattle", "RestartScene" };

        public static string loadedLevelName { get; private set; } = scenes[0];
        public static int loadedLevel { get { return scenes.IndexOf(loadedLevelName); } }

        public static bool isPlaying { get { return true; } }
        public static string version { get { return "1.0"; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        /// <summary>The folder of the setting PERSISTENT_DATA_PATH, else ./save; made if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Path.GetFullPath(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? "save");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>At the end of the frame: destroys the scene's root objects not kept by DontDestroyOnLoad, then sends OnLevelWasLoaded.</summary>
        public static void LoadLevel(string name)
        {
            pendingLevel = name;
        }

        static string pendingLevel;

        internal static void FinishLevelLoad()
        {
            string name = pendingLevel;
            if (name == null)
                return;
            pendingLevel = null;
            foreach (GameObject go in EngineHost.objects.ToArray())
                if (!go.destroyed && !go.IsAsset && go.transform.parent == null && !go.keepOnLoad)
                    EngineHost.DestroyNow(go);
            if (!scenes.Contains(name))
                scenes.Add(name);
            loadedLevelName = name;
            EngineHost.SendToAll("OnLevelWasLoaded", loadedLevel);
        }

        public static void Quit()
        {
            EngineHost.SendToAll("OnApplicationQuit");
            EngineHost.RequestQuit();
        }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }

        internal static void ResetLevel()
        {
            loadedLevelName = scenes[0];
            pendingLevel = null;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            // An exception thrown by a handler is written out, as the engine does, and goes no further.
            try
            {
                if (handler != null)
                    handler(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
        }
    }
}
