/*
 * Turns game events into on-screen alerts. Each public method fills a new report object from its
 * arguments, instantiates the matching alert prefab under alertContainer and assigns the report.
 * Only then does it call InitContent, so the alert builds its content from a complete report.
 * Every call adds a new alert; none are removed here.
 */
using Jalmeria.Building;
using Jalmeria.EventReport;
using Jalmeria.UI.Alert;
using Jalmeria.Recipe;
using Jalmeria.Storm;
using System.Collections.Generic;
using UnityEngine;

namespace Jalmeria.Village.Manager
{
    public class EventReportManager : MonoBehaviour
    {
        /// <summary>
        /// Parent of every alert created here.
        /// </summary>
        public GameObject alertContainer;
        public SkillUpAlert skillUpAlertPrefab;
        public NewCraftRecipesAlert newCraftRecipesAlertPrefab;
        public NewBuildingsAlert newBuildingsAlertPrefab;
        public StormAlert stormAlertPrefab;
        public DestroyedBuildingsAlert destroyedBuildingsAlertPrefab;
        public DeadVillagersAlert deadVillagersAlertPrefab;
        public NewcomersAlert newcomersAlertPrefab;

        public void SkillUp(Villager villager, KnownSkill knownSkill)
        {
            SkillUpReport report = new SkillUpReport();
            report.villager = villager;
            report.skill = knownSkill.skill;
            // The cast drops any fractional part of progress, e.g. 3.7 reports level 3.
            report.reachedLevel = (int) knownSkill.progress;
            SkillUpAlert alert = CreateAlert(skillUpAlertPrefab);
            alert.report = report;
            alert.InitContent();
        }

        public void NewCraftRecipes(List<CraftRecipe> recipes)
        {
            NewCraftRecipesReport report = new NewCraftRecipesReport();
            report.newRecipes = recipes;
            NewCraftRecipesAlert alert = CreateAlert(newCraftRecipesAlertPrefab);
            alert.report = report;
            alert.InitContent();
        }

        public void NewBuildings(List<Building.Building> buildings)
        {
            NewBuildingsReport report = new NewBuildingsReport();
            report.newBuildings = buildings;
            NewBuildingsAlert alert = CreateAlert(newBuildingsAlertPrefab);
            alert.report = report;
            alert.InitContent();
        }

        public void Storm(AbstractStorm storm, int damagedBuildingCount)
        {
            StormReport report = new StormReport();
            // The report takes the damage count from the caller, and the type key and strength
            // from the storm itself.
            report.damagedBuildingCount = damagedBuildingCount;
            report.stormTypeLangKey = storm.GetStormTypeLangKey();
            report.strength = storm.GetStrength();
            StormAlert alert = CreateAlert(stormAlertPrefab);
            alert.report = report;
            alert.InitContent();
        }

        /// <summary>
        /// Destroyed buildings are reported only by their icons.
        /// </summary>
        public void DestroyedBuildings(List<Sprite> destroyedBuildingIcons)
        {
            DestroyedBuildingsReport report = new DestroyedBuildingsReport();
            report.destroyedBuildingIcons = destroyedBuildingIcons;
            DestroyedBuildingsAlert alert = CreateAlert(destroyedBuildingsAlertPrefab);
            alert.report = report;
            alert.InitContent();
        }

        public void DeadVillagers(List<Villager> villagers)
        {
            DeadVillagersReport report = new DeadVillagersReport();
            report.villagers = villagers;
            DeadVillagersAlert alert = CreateAlert(deadVillagersAlertPrefab);
            alert.report = report;
            alert.InitContent();
        }

        public void Newcomers(List<Villager> villagers)
        {
            NewcomersReport report = new NewcomersReport();
            report.villagers = villagers;
            NewcomersAlert alert = CreateAlert(newcomersAlertPrefab);
            alert.report = report;
            alert.InitContent();
        }

        /// <summary>
        /// Shared by all methods. It instantiates the prefab as a child of alertContainer with
        /// worldPositionStays false, so the alert keeps the prefab's local layout rather than its
        /// world position. It returns the alert typed as the prefab's own alert class.
        /// </summary>
        private T CreateAlert<T>(T alertPrefab) where T : AbstractAlert
        {
            return Instantiate(alertPrefab, alertContainer.transform, false);
        }
    }
}
