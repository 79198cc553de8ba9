// Stand-in for Unity's UnityException and GUIUtility (UnityEngine): the engine's exception type, and the clipboard.
using System;

namespace UnityEngine
{
    /// <summary>An error raised by the engine.</summary>
    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message)
            : base(message)
        {
        }
    }

    /// <summary>Holds the clipboard text.</summary>
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}
