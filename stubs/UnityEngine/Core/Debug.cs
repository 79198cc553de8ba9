// Stand-in for Unity's Debug (UnityEngine): log lines to the console, errors to stderr.
using System;

namespace UnityEngine
{
    /// <summary>Writes messages to stdout, warnings and errors to stderr.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogFormat(string format, params object[] args) => Console.WriteLine(format, args);

        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);

        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);

        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);

        public static void Assert(bool condition, object message = null)
        {
            if (!condition)
            {
                LogError("Assertion failed" + (message == null ? "" : ": " + message));
            }
        }
    }
}
