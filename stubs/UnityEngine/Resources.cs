// Stand-in for the Unity engine's Resources: text files from the program's Resources/ folder, registered prefabs, blank art.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>A registered prefab, else a TextAsset from Resources/path.*, else for art types a blank object named after the file.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance.IsAssignableFrom(typeof(GameObject)) && EngineHost.prefabs.TryGetValue(path, out GameObject prefab) && prefab)
                return prefab;
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = FindFile(path);
                if (file != null)
                    return new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file) };
            }
            if (systemTypeInstance.IsAbstract || systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(GameObject)
                || systemTypeInstance == typeof(TextAsset) || systemTypeInstance.GetConstructor(Type.EmptyTypes) == null)
                return null;
            // A missing asset of a constructible type gives a shared blank object in this stub,
            // unlike Unity, which returns null.
            string key = systemTypeInstance.FullName + ":" + path;
            if (!placeholders.TryGetValue(key, out Object asset))
            {
                asset = (Object)Activator.CreateInstance(systemTypeInstance);
                asset.name = Path.GetFileName(path);
                placeholders[key] = asset;
            }
            return asset;
        }

        public static void UnloadUnusedAssets()
        {
        }

        internal static void ClearCache()
        {
            placeholders.Clear();
        }

        static string FindFile(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string folder = Path.GetDirectoryName(full);
            if (!Directory.Exists(folder))
                return null;
            string[] files = Directory.GetFiles(folder, Path.GetFileName(full) + ".*");
            return files.Length > 0 ? files[0] : null;
        }
    }
}
