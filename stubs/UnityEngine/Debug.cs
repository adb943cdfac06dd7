// Stand-in for the Unity engine's Debug: writes to the console and raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Writes each message to the console, then raises Application's log event; only errors and
    /// exceptions pass a stack trace.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Write(Console.Out, "", Convert.ToString(message), "", LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Write(Console.Out, "Warning: ", Convert.ToString(message), "", LogType.Warning);
        }

        public static void LogError(object message)
        {
            Write(Console.Error, "Error: ", Convert.ToString(message), Environment.StackTrace, LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception);
            Application.RaiseLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }

        static void Write(System.IO.TextWriter writer, string prefix, string message, string stackTrace, LogType type)
        {
            writer.WriteLine(prefix + message);
            Application.RaiseLog(message, stackTrace, type);
        }
    }
}
