using UnityEngine;
using Steamworks;

namespace Jalmeria.Steam
{
    /// <summary>
    /// Adds to Steam stats and unlocks Steam achievements (named as their AchievementId). Nothing
    /// is sent unless SteamManager is initialized. The first instance lives across scenes.
    /// </summary>
    public class AchievementManager : MonoBehaviour
    {
        public enum AchievementId
        {
            DieTutorial,
            SkillMaster,
            Start16Hours,
            SurvivalShipWin,
            MercilessWin,
            AnimalCare,
            AllMissions,
            Craftsmaster,
            MasterBuilder,
            FirstBuilding,
            EveryoneHoused
        }

        private static AchievementManager instance;
        public static AchievementManager Instance { get { return instance; } }

        /// <summary>
        /// Crates opened.
        /// </summary>
        public SteamStat pirateStat;

        private void Awake()
        {
            if (instance == null)
            {
                DontDestroyOnLoad(gameObject);
                instance = this;
            }
            else if (instance != this)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Steam stats are integers, so the amount is rounded.
        /// </summary>
        public void IncrementStat(SteamStat stat, float amount)
        {
            if (SteamManager.Initialized)
            {
                int value;
                SteamUserStats.GetStat(stat.apiName, out value);
                SteamUserStats.SetStat(stat.apiName, value + Mathf.RoundToInt(amount));
                SteamUserStats.StoreStats();
            }
        }

        public void SetStatValueIfHigher(SteamStat stat, int newValue)
        {
            if (SteamManager.Initialized)
            {
                int value;
                SteamUserStats.GetStat(stat.apiName, out value);
                if (newValue > value)
                {
                    SteamUserStats.SetStat(stat.apiName, newValue);
                    SteamUserStats.StoreStats();
                }
            }
        }

        public void UnlockAchievement(AchievementId achievementId)
        {
            if (SteamManager.Initialized)
            {
                SteamUserStats.SetAchievement(achievementId.ToString());
                SteamUserStats.StoreStats();
            }
        }

        /// <summary>
        /// Called on every housing change; unlocks once no villager is left homeless.
        /// </summary>
        public void OnVillagerHoused()
        {
            if (Village.Village.Instance.HomelessVillagers.Count == 0)
            {
                UnlockAchievement(AchievementId.EveryoneHoused);
            }
        }

        public void OnBuildingConstructionFinished(Building.Building building)
        {
            UnlockAchievement(AchievementId.FirstBuilding);
        }
    }
}
