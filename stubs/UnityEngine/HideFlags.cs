// Stand-in for the Unity engine's HideFlags: editor and save visibility of an object.
using System;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        HideAndDontSave = 61
    }
}
