/*
 * Holds game-wide tuning numbers, villager modifiers, tool and skill references and shared
 * materials, all set on a scene object and read elsewhere through the static Instance. Awake only
 * stores the object, so Instance stays null until some GameConstants has woken, and code that
 * reads it from another Awake depends on script execution order.
 */
using Jalmeria.Item.Tool;
using Jalmeria.Map.Renderer;
using Jalmeria.Recipe;
using Jalmeria.Village;
using UnityEngine;

namespace Jalmeria
{
    /// <summary>
    /// Game-wide tuning values and shared materials, set on one scene object; the last one to wake
    /// is the Instance.
    /// </summary>
    public class GameConstants : MonoBehaviour
    {
        /// <summary>
        /// Scenario is the same value as Campaign: a campaign game plays one scenario.
        /// </summary>
        public enum GameMode
        {
            /// <summary>
            /// Survival is 0, so a GameMode field left unset reads as survival.
            /// </summary>
            Survival,
            Campaign,
            /// <summary>
            /// Because both names share one value, a switch can carry only one of them as a case
            /// label, and ToString on a campaign value may give either name.
            /// </summary>
            Scenario = Campaign
        }

        public enum GameDifficulty
        {
            Peaceful,
            Normal,
            Merciless,
            Custom
        }

        private static GameConstants instance;
        public static GameConstants Instance { get { return instance; } }

        /// <summary>
        /// The defaults here apply only where the scene object does not override them in the
        /// inspector.
        /// </summary>
        public int villagerMaxActionTimePerTurn = 10;
        public int baseProducedTime = 10;
        public int maxAliveVillagersCount = 12;
        public int lowHealthThreshold = 3;
        public int highHealthThreshold = 8;
        public int defaultMaxQuantityEaten = 2;
        public int maxLevel = 5;
        public Skill farmerSkill;
        public int requiredFarmerSkillToShowEvolutionDetails = 1;
        public int requiredFarmerSkillToShowSpawnDetails = 2;

        public VillagerModifier starvingModifier;
        public VillagerModifier fullStomachModifier;
        public VillagerModifier outdoorSleepingModifier;
        public VillagerModifier wellClothedOutdoorSleepingModifier;
        public VillagerModifier coldSensitiveOutdoorSleepingModifier;
        public VillagerModifier fragileHealthOutdoorSleepingModifier;
        public VillagerModifier fearfulOutdoorSleepingModifier;
        public VillagerModifier goodSleepModifier;
        public VillagerModifier insomniacModifier;
        public VillagerModifier sleepingWithNoisyVillagerModifier;
        public VillagerModifier asocialModifier;
        public VillagerModifier socialModifer;
        public VillagerModifier longSleeperModifier;
        public VillagerModifier lowHealthModifier;
        public VillagerModifier highHealthModifier;

        public ToolCategory pickaxeToolCateg;
        public int toolStrengthMultiplier = 1;
        public SkillRequirement recycleBuildingSkillRequirement;
        public float RecycleBuildingTimeFactor = 0.5f;
        /// <summary>
        /// Both defaults are fractions (0.5, 0.3) rather than whole percents.
        /// </summary>
        public float buildingAlwaysRecycledPercentage = 0.5f;
        public float buildingRecycledAccordingToStructPercentage = 0.3f;
        public int minOreInMine = 20;
        public int maxOreInMine = 40;

        public int surfaceLayerHeight = 4;
        public int minWaterDepthUnderSand = 12;
        public int maxAltitudeDiffToWalk = 30;
        public int maxAltitudeDiffToBuild = 20;
        public int maxHeightForRaftArrival = 40;
        public WaterRenderer waterEntity;
        public int minCrateContents = 1;
        public int maxCrateContents = 3;
        public int luckyBonusCrateContents = 1;

        public Material defaultEntityMaterial;
        public Material markedEntityMaterial;
        public Material ghostBuildingMaterial;
        public Material defaultSpriteMaterial;
        public Material grayedSpriteMaterial;
        public Material lockedRecipeSpriteMaterial;

        void Awake()
        {
            // Overwritten without a check, and the object is not kept across loads: after its
            // scene unloads, Instance compares equal to null in Unity until the next scene's
            // object wakes.
            instance = this;
        }
    }
}
