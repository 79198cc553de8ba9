// Stand-in for Unity's Application (UnityEngine): the data folder, and opened URLs and quit requests recorded for the start program.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>The running game: where data is kept; OpenURL and Quit are only recorded.</summary>
    public static class Application
    {
        /// <summary>Each URL passed to OpenURL, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>Set by Quit.</summary>
        public static bool QuitRequested;

        public static bool isPlaying => true;

        /// <summary>The env var JALMERIA_DATA_PATH, else "Jalmeria" under the user's local application data; created if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("JALMERIA_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Jalmeria");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url) => OpenedUrls.Add(url);

        public static void Quit() => QuitRequested = true;

        internal static void Reset()
        {
            OpenedUrls.Clear();
            QuitRequested = false;
        }
    }
}
