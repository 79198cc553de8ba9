// Stand-in for the Steam client API (Steamworks): stats and achievements held in memory; no Steam connection.
using System.Collections.Generic;

namespace Steamworks
{
    /// <summary>The user's stats and achievements, kept in memory.</summary>
    public static class SteamUserStats
    {
        private static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
        private static readonly HashSet<string> achievements = new HashSet<string>();

        public static bool GetStat(string name, out int value)
        {
            stats.TryGetValue(name, out value);
            return true;
        }

        public static bool SetStat(string name, int value)
        {
            stats[name] = value;
            return true;
        }

        public static bool GetAchievement(string name, out bool achieved)
        {
            achieved = achievements.Contains(name);
            return true;
        }

        public static bool SetAchievement(string name)
        {
            achievements.Add(name);
            return true;
        }

        public static bool ClearAchievement(string name)
        {
            achievements.Remove(name);
            return true;
        }

        /// <summary>Would upload the stats; here they are already stored.</summary>
        public static bool StoreStats()
        {
            return true;
        }

        public static bool ResetAllStats(bool achievementsToo)
        {
            stats.Clear();
            if (achievementsToo)
            {
                achievements.Clear();
            }
            return true;
        }
    }

    /// <summary>Start and stop of the Steam API.</summary>
    public static class SteamAPI
    {
        /// <summary>Whether Init succeeds (a running Steam client); false unless a test sets it.</summary>
        public static bool Available;

        public static bool Init()
        {
            return Available;
        }

        public static void Shutdown()
        {
        }

        public static void RunCallbacks()
        {
        }
    }
}
