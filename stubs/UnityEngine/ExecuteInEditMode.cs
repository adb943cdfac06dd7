// Stand-in for the Unity engine's ExecuteInEditMode: a marker; there is no edit mode here.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
