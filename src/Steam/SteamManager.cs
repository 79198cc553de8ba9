using Jalmeria.Save;
using Steamworks;

namespace Jalmeria.Steam
{
    /// <summary>
    /// The link to Steam. Only a Steam build (GlobalControl.steamVersion) talks to Steam, and only
    /// once the Steam API has started.
    /// </summary>
    public static class SteamManager
    {
        private static bool apiStarted;

        public static bool IsSteamVersion()
        {
            return GlobalControl.Instance != null && GlobalControl.Instance.steamVersion;
        }

        /// <summary>
        /// Starting the API is tried again on each call until it succeeds.
        /// </summary>
        public static bool Initialized
        {
            get
            {
                if (IsSteamVersion() && !apiStarted)
                {
                    apiStarted = SteamAPI.Init();
                }
                return IsSteamVersion() && apiStarted;
            }
        }

        /// <summary>
        /// Sets every stat back to zero. An achievement index of -1 clears every achievement too;
        /// any other index clears only that AchievementManager.AchievementId.
        /// </summary>
        public static void ResetStats(int achievementIndex)
        {
            if (Initialized)
            {
                SteamUserStats.ResetAllStats(achievementIndex == -1);
                if (achievementIndex != -1)
                {
                    SteamUserStats.ClearAchievement(((AchievementManager.AchievementId)achievementIndex).ToString());
                }
                SteamUserStats.StoreStats();
            }
        }
    }
}
