/*
 * Watches key presses for typed cheat strings and runs the UnityEvent paired with a code once it
 * is fully typed. It also exposes public methods that change game state: god mode, extra food,
 * storms, extra villagers, rubble, scenario progress and a stats reset. Each code keeps its own
 * progress index. A matching key moves the index forward and any other key resets it. When a code
 * is complete, every index resets and that code's action runs.
 */
using Jalmeria.Map;
using Jalmeria.Map.Renderer;
using Jalmeria.Save;
using Jalmeria.Storm;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.Events;

namespace Jalmeria
{
    public class CheatCodeManager : MonoBehaviour
    {
        /// <summary>
        /// Each code pairs with the entry at the same index in actions. Every code must be
        /// non-empty, because Update reads its character at the current index.
        /// </summary>
        public string[] cheatCodes;

        public UnityEvent[] actions;

        public ItemOnMap foodItem;

        public AbstractStorm storm;
        public AbstractStorm tornado;

        /// <summary>
        /// Counts how many characters of each code have been matched so far. The array is created
        /// in Start, so Update depends on Start having run first.
        /// </summary>
        private int[] indices;

        private void Start()
        {
            indices = Utility.InitArray(cheatCodes.Length, 0);
        }

        private void Update()
        {
            if (Input.anyKeyDown)
            {
                bool found = false;

                // The loop stops after the first completed code, so later codes skip that key
                // press. The full index reset on completion clears them anyway.
                for (int i = 0; i < cheatCodes.Length && !found; i++)
                {
                    // The string overload of GetKeyDown looks the key up by name, so each code
                    // character must be a Unity key name, such as a lower-case letter or a digit.
                    if (Input.GetKeyDown(cheatCodes[i].Substring(indices[i], 1)))
                    {
                        indices[i]++;
                    }
                    else
                    {
                        // A wrong key sends the code back to index 0 without testing that key as a
                        // new first character. For code "ab", typing a, c, b leaves the index at
                        // 0.
                        indices[i] = 0;
                    }

                    if (indices[i] == cheatCodes[i].Length)
                    {
                        found = true;
                        for(int j = 0; j < cheatCodes.Length; j++)
                        {
                            indices[j] = 0;
                        }
                        actions[i].Invoke();
                    }
                }
            }
        }

        public void ToggleGodMode()
        {
           // The chained assignment flips godMode and gives unlockAll the same new value.
           GlobalControl.Instance.unlockAll = GlobalControl.Instance.godMode = !GlobalControl.Instance.godMode;

            if (GlobalControl.Instance.godMode)
            {
                foreach(Villager villager in Village.Village.Instance.Villagers)
                {
                    // Entering god mode sets each villager's action time to the per-turn maximum
                    // and its health to full. Leaving it sets action time back to turnProducedTime
                    // and leaves health as it is.
                    villager.actionTime = GameConstants.Instance.villagerMaxActionTimePerTurn;
                    villager.currentHealth = villager.maxHealth;
                }
            }
            else
            {
                foreach (Villager villager in Village.Village.Instance.Villagers)
                {
                    villager.actionTime = villager.turnProducedTime;
                }
            }

            // The selected villager's UI and the unlock lists are refreshed afterwards so they
            // show the changed values.
            UI.VillagerUI.VillagerSelector.Instance.UpdateSelectedVillagerComponent();

            Village.Village.Instance.unlocksManager.UpdateLists();
        }

        public void AddFood()
        {
            ItemOnMap item = Instantiate(foodItem);
            item.quantity = 100;
            // Places a copy of foodItem holding 100 units at map cell (0,0) with the default
            // fade-in. The village items-changed event is then raised if it has listeners.
            MapUtility.AddMapEntityWithFadeIn(item.GetComponent<MapEntity>(), Village.Village.Instance.levelMap, new Vector2I(0, 0), true, MapEntityRenderer.DEFAULT_FADE_DURATION);
            if (Village.Village.Instance.onVillageItemsChanged != null)
            {
                Village.Village.Instance.onVillageItemsChanged.Invoke();
            }
        }

        public void PlanStormNextTurn()
        {
            // The storm is stored as the forced storm before the level controller plans it, and
            // the turn UI's storm indicators are refreshed afterwards.
            GlobalControl.Instance.forceStorm = storm;
            LevelController.Instance.PlanStormNextTurn();
            UI.TurnComponent.Instance.UpdateStormIndicators();
        }

        public void PlanTornadoNextTurn()
        {
            // Calls Execute on the tornado straight away, passing a no-op callback and empty
            // sprite and building lists.
            tornado.Execute(() => { }, new System.Collections.Generic.List<Sprite>(), new System.Collections.Generic.List<Building.Building>());
        }

        public void SpawnVillagers()
        {
            // Clones the first villager three times under the same parent and registers each
            // clone. At least one villager must already exist.
            Villager baseVillager = Village.Village.Instance.Villagers[0];

            for(int i = 0; i <  3; i++)
            {
                Villager instance = Instantiate(baseVillager, baseVillager.transform.parent);
                Village.Village.Instance.AddVillager(instance);
            }
        }

        public void TurnBuildingsToRubble()
        {
            // Every building found on the level map is turned to rubble, and then the campaign
            // data is reinitialised.
            Building.Building[] buildings = Village.Village.Instance.levelMap.ListMapEntitiesWithComponent<Building.Building>();

            foreach(Building.Building building in buildings)
            {
                BuildingUtility.TurnToRubble(building, Village.Village.Instance.levelMap);
            }
            CampaignManager.Instance.InitData();
        }

        public void SetAllScenariosCleared(bool cleared)
        {
            foreach(ScenarioData data in CampaignManager.Instance.ScenarioDatas)
            {
                data.cleared = cleared;
            }
            CampaignManager.Instance.SaveData();
            CampaignManager.Instance.InitData();
        }

        public void SetHalfScenariosCleared()
        {
            for(int i = 0; i < CampaignManager.Instance.ScenarioDatas.Length; i++)
            {
                // Only the first half of the scenarios, rounded down, are marked cleared. With 5
                // scenarios, indices 0 and 1 are cleared and 2 to 4 are not.
                CampaignManager.Instance.ScenarioDatas[i].cleared = i < CampaignManager.Instance.ScenarioDatas.Length / 2;
            }
            CampaignManager.Instance.SaveData();
            CampaignManager.Instance.InitData();
        }

        public void ResetSteamStats()
        {
            if (Steam.SteamManager.IsSteamVersion())
            {
                // Does nothing outside the Steam version.
                Steam.SteamManager.ResetStats(-1);
            }
        }
    }
}
