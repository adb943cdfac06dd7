using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps manager objects alive across scene loads, until a restart destroys them all.
/// </summary>
public static class DDOnLoad
{
    private static readonly List<GameObject> kept = new List<GameObject>();

    public static void Add(GameObject go)
    {
        Object.DontDestroyOnLoad(go);
        kept.Add(go);
    }

    public static void DestroyAll()
    {
        foreach (GameObject go in kept)
        {
            if (go != null)
            {
                Object.DestroyImmediate(go);
            }
        }
        kept.Clear();
    }
}
