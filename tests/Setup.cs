using System;
using System.IO;
using System.Linq;
using Xunit;

// The stand-in engine is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jalmeria.Tests
{
    /// <summary>Points the game's data (saves, PlayerPrefs, campaign) at a fresh folder for the test run.</summary>
    public static class Setup
    {
        public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "jalmeria-tests-" + Environment.ProcessId);

        static Setup()
        {
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("JALMERIA_DATA_PATH", DataPath);
        }

        /// <summary>A clean start of the title scene, with no saved data left from another test.</summary>
        public static void Title()
        {
            foreach (string file in Directory.GetFileSystemEntries(DataPath))
            {
                if (Directory.Exists(file))
                {
                    Directory.Delete(file, true);
                }
                else
                {
                    File.Delete(file);
                }
            }
            Example.Scenes.Start();
        }

        /// <summary>What the game logged to the error stream while the action ran.</summary>
        public static string Log(Action action)
        {
            TextWriter old = Console.Error;
            StringWriter err = new StringWriter();
            Console.SetError(err);
            try
            {
                action();
            }
            finally
            {
                Console.SetError(old);
            }
            return err.ToString();
        }

        /// <summary>The exceptions that the engine logged while the action ran.</summary>
        public static string[] Errors(Action action)
        {
            return Log(action).Split('\n').Where(l => l.StartsWith("Exception")).ToArray();
        }

        /// <summary>A new survival game started from the title menu, running its first turn.</summary>
        public static void Survival(string seed = "1234")
        {
            Title();
            Example.Play.NewSurvivalGame(seed);
        }
    }
}
