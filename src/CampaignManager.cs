using System.Collections.Generic;
using Jalmeria.Save;
using Jalmeria.Village;
using UnityEngine;

namespace Jalmeria
{
    /// <summary>
    /// Campaign progress: which scenarios are cleared, kept in the campaign save file, and the
    /// scenarios and villagers this unlocks. The first instance lives across scene loads.
    /// </summary>
    public class CampaignManager : MonoBehaviour
    {
        private static CampaignManager instance;

        public Scenario[] scenarios;
        /// <summary>
        /// Every villager in roster order; one that a scenario unlocks stays locked until that
        /// scenario is cleared.
        /// </summary>
        public Villager[] villagers;

        private ScenarioData[] scenarioDatas;

        public static CampaignManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// One entry per scenario, in the same order.
        /// </summary>
        public ScenarioData[] ScenarioDatas
        {
            get { return scenarioDatas; }
        }

        void Awake()
        {
            if (instance == null)
            {
                DontDestroyOnLoad(gameObject);
                instance = this;
                InitData();
            }
            else if (instance != this)
            {
                Destroy(this);
            }
        }

        /// <summary>
        /// Reads the campaign save; scenarios it does not list start not cleared.
        /// </summary>
        public void InitData()
        {
            CampaignSaveData saveData = SaveController.LoadCampaignSaveData();
            scenarioDatas = new ScenarioData[scenarios.Length];
            for (int i = 0; i < scenarios.Length; i++)
            {
                ScenarioData data = saveData == null ? null : saveData.GetScenarioData(scenarios[i].name);
                scenarioDatas[i] = data != null ? data : new ScenarioData { scenarioName = scenarios[i].name };
            }
        }

        public void SaveData()
        {
            SaveController.SaveCampaignSaveData(new CampaignSaveData { scenarioDatas = scenarioDatas });
        }

        public ScenarioData GetScenarioData(Scenario scenario)
        {
            return scenarioDatas[System.Array.IndexOf(scenarios, scenario)];
        }

        /// <summary>
        /// Locked while one of the scenarios it requires is not cleared.
        /// </summary>
        public bool IsLocked(Scenario scenario)
        {
            foreach (Scenario requirement in scenario.requirements)
            {
                if (!GetScenarioData(requirement).cleared)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// All villagers, with whether each is unlocked at the same index.
        /// </summary>
        public List<Villager> GetVillagers(out List<bool> unlocked)
        {
            unlocked = new List<bool>();
            foreach (Villager villager in villagers)
            {
                unlocked.Add(IsUnlocked(villager));
            }
            return new List<Villager>(villagers);
        }

        public List<Villager> GetUnlockedVillagers()
        {
            List<Villager> unlockedVillagers = new List<Villager>();
            foreach (Villager villager in villagers)
            {
                if (IsUnlocked(villager))
                {
                    unlockedVillagers.Add(villager);
                }
            }
            return unlockedVillagers;
        }

        private bool IsUnlocked(Villager villager)
        {
            for (int i = 0; i < scenarios.Length; i++)
            {
                if (scenarios[i].unlockedVillager == villager && !scenarioDatas[i].cleared)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
