/*
 * Fills a plant info panel with two columns: at most one line for the plant's nearest upcoming
 * evolution, and one line for each visible entity spawner. SetData scans every component on the
 * plant. It keeps the ChangingWithTime or ChangingInPeriod entry with the smallest delay, and it
 * creates a PlantDetailsLine for the kept evolution and for each spawner. The lines only store
 * their data, so UpdateContent must run afterwards to render them. Each column title is shown only
 * when that column has a line.
 */
using Jalmeria.Map;
using Jalmeria.Map.Plant;
using UnityEngine;
using Utility = Jalmeria.Utility;

namespace Jalmeria.UI
{
    public class PlantDetails : MonoBehaviour
    {
        /// <summary>
        /// A possible next stage of a plant, with delay as the number of turns from now until it
        /// happens.
        /// </summary>
        public class PlantEvolutionData
        {
            public MapEntity replacementEntity;
            public int delay;
        }

        public PlantDetailsLine plantDetailsLinePrefab;
        public GameObject evolutionTitle;
        public GameObject spawnTitle;
        public Transform evolutionColumn;
        public Transform spawnColumn;

        public void SetData(Map.Plant.Plant plant)
        {
            Utility.RemoveChildren(evolutionColumn, 1);
            Utility.RemoveChildren(spawnColumn, 1);

            PlantEvolutionData plantEvolution = null;
            EntitySpawner entitySpawner = null;
            Component[] components = plant.GetComponents<Component>();
            foreach (Component component in components)
            {
                // A component that takes this branch is never also tested as a spawner. A hidden
                // ChangingWithTime or ChangingInPeriod falls through to the spawner test.
                if ((component is ChangingWithTime && !(component as ChangingWithTime).dontShowInPlantInfo)
                    || (component is ChangingInPeriod && !(component as ChangingInPeriod).dontShowInPlantInfo))
                {
                    // The ternary picks the GetPlantEvolutionData overload that matches the
                    // component's concrete type.
                    PlantEvolutionData currentPlantEvolution = component is ChangingWithTime ? GetPlantEvolutionData(component as ChangingWithTime) : GetPlantEvolutionData(component as ChangingInPeriod);
                    // Evolutions with no replacement entity are not candidates, so they never hide
                    // a real one.
                    if (currentPlantEvolution.replacementEntity != null)
                    {
                        // Keeps the soonest evolution. With delays of 5 and 3 the 3-turn one is
                        // shown, and on a tie the first one found stays.
                        if (plantEvolution == null || currentPlantEvolution.delay < plantEvolution.delay)
                            plantEvolution = currentPlantEvolution;
                    }
                }
                else if (component is EntitySpawner && !(component as EntitySpawner).dontShowInPlantInfo)
                {
                    // Each visible spawner gets its own line. entitySpawner ends up holding only
                    // the last one, and it is read only to decide whether the spawn title is
                    // visible.
                    PlantDetailsLine pdl = Instantiate(plantDetailsLinePrefab, spawnColumn);
                    pdl.SetData(entitySpawner = component as EntitySpawner);
                }
            }
            if (plantEvolution != null)
            {
                PlantDetailsLine pdl = Instantiate(plantDetailsLinePrefab, evolutionColumn);
                pdl.SetData(plantEvolution);
            }
            evolutionTitle.SetActive(plantEvolution != null);
            spawnTitle.SetActive(entitySpawner != null);
        }

        public void UpdateContent()
        {
            PlantDetailsLine[] pdls = GetComponentsInChildren<PlantDetailsLine>(true);
            foreach (PlantDetailsLine pdl in pdls)
            {
                pdl.UpdateContent();
            }
        }

        private PlantEvolutionData GetPlantEvolutionData(ChangingWithTime changingWithTime)
        {
            PlantEvolutionData plantEvolutionData = new PlantEvolutionData();
            plantEvolutionData.replacementEntity = changingWithTime.replacementEntity;
            // Turns left = appearance turn + growth delay − current turn. For example, 10 + 6 − 13
            // = 3. This goes to 0 or below once the plant is overdue, which PlantDetailsLine shows
            // as no room to grow.
            plantEvolutionData.delay = changingWithTime.appearanceTurn + changingWithTime.DelayInTurn - Village.Village.Instance.levelMap.calendar.turn;
            return plantEvolutionData;
        }

        private PlantEvolutionData GetPlantEvolutionData(ChangingInPeriod changingInPeriod)
        {
            PlantEvolutionData plantEvolutionData = new PlantEvolutionData();
            plantEvolutionData.replacementEntity = changingInPeriod.replacementEntity;
            // The delay comes from the calendar for the given year period under the map's climate.
            // A non-positive value is logged as an error but is still returned and used.
            plantEvolutionData.delay = Village.Village.Instance.levelMap.calendar.YearPeriodToDelay(changingInPeriod.yearPeriod, Village.Village.Instance.levelMap.climate);
            if (plantEvolutionData.delay <= 0)
            {
                Debug.LogError("Error with plant " + changingInPeriod.name + " : Delay <= 0");
            }
            return plantEvolutionData;
        }
    }
}
