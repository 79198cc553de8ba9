using System.Linq;
using Jalmeria.Item.Tool;
using Jalmeria.Map;
using Jalmeria.UI;
using Jalmeria.UI.Tab.Content;
using Jalmeria.UI.VillagerUI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalmeria.Example
{
    public static partial class Play
    {
        /// <summary>A new survival game as <see cref="NewSurvivalGame(string)"/>, with the team of those villagers.</summary>
        public static void NewSurvivalGame(string seed, params string[] team)
        {
            SurvivalMenu menu = Scenes.Find<SurvivalMenu>();
            menu.OnDifficultySelected(Jalmeria.UI.TitleScreen.DifficultyButton.DifficultyPreset.Custom);
            menu.seedInput.text = seed;
            TeamSelectionPanel panel = Scenes.Find<TeamSelectionPanel>();
            foreach (string name in team)
            {
                panel.ToggleCharacterRecruited(Content.Villagers.First(v => v.name == name));
            }
            menu.StartNewGame();
            WaitForLevel();
        }

        /// <summary>The first entity of that name on the map, nearest the island's centre; null when there is none.</summary>
        public static MapEntity FindOnMap(string name)
        {
            LevelMap map = Village.Village.Instance.levelMap;
            Vector2I centre = new Vector2I(map.size / 2, map.size / 2);
            return map.GetEntities().Where(e => e != null && e.name.Replace("(Clone)", "") == name)
                .OrderBy(e => e.positionOnMap.DistanceSquare(centre)).FirstOrDefault();
        }

        /// <summary>The pointer enters the cell, as the map's cell collider tells it.</summary>
        public static void Hover(Vector2I position)
        {
            Village.Village.Instance.levelMap.GetCell(position).OnPointerEnter(new PointerEventData(null));
        }

        /// <summary>The pointer leaves the cell.</summary>
        public static void Leave(Vector2I position)
        {
            Village.Village.Instance.levelMap.GetCell(position).OnPointerExit(new PointerEventData(null));
        }

        /// <summary>A click of that button on the cell, the pointer over it first; then a frame.</summary>
        public static void ClickCell(Vector2I position, PointerEventData.InputButton button)
        {
            Hover(position);
            MapCell cell = Village.Village.Instance.levelMap.GetCell(position);
            cell.OnPointerDown(new PointerEventData(null) { button = button });
            cell.OnPointerUp(new PointerEventData(null) { button = button });
            Engine.PlayFrame();
        }

        /// <summary>
        /// The open tab closed (the map's default tool back), then a right click on what can be
        /// harvested or recycled at the cell opens its details panel; the panel, or null when the
        /// click opened none.
        /// </summary>
        public static HarvestDetailsPanel OpenHarvestDetails(Vector2I position)
        {
            Scenes.Find<Jalmeria.UI.Tab.TabSelector>().SelectedTabItem = null;
            Engine.PlayFrame();
            ClickCell(position, PointerEventData.InputButton.Right);
            HarvestDetailsPanel panel = UIManager.Instance.harvestTooltip.harvestDetailsPanel;
            return panel.gameObject.activeInHierarchy ? panel : null;
        }

        /// <summary>
        /// The details panel's harvest (or recycle) button for what lies at the cell, with the
        /// selected villager; then frames until the products have flown to the stock.
        /// </summary>
        public static void HarvestFromPanel(Vector2I position)
        {
            HarvestDetailsPanel panel = OpenHarvestDetails(position);
            if (panel == null)
            {
                throw new System.InvalidOperationException("Nothing to harvest at " + position.x + "," + position.y + ".");
            }
            panel.HarvestIfPossible();
            Engine.PlayFrames(200);
        }

        /// <summary>A click on that villager's button in the villager bar, which selects the villager.</summary>
        public static Village.Villager SelectVillager(string name)
        {
            Village.Villager villager = Village.Village.Instance.Villagers.First(v => v.name.Replace("(Clone)", "") == name);
            VillagerSelector.Instance.villagerButtonList.GetComponentsInChildren<VillagerButton>().First(b => b.GetVillager() == villager)
                .button.OnPointerClick(new PointerEventData(null) { clickCount = 1 });
            return villager;
        }

        /// <summary>
        /// A tool of that name comes to the stock (as a crate's content would), then the tool
        /// list's entry for it is clicked: the selected villager equips it. The tool is returned.
        /// </summary>
        public static ToolInstance GiveTool(string name)
        {
            Village.Village village = Village.Village.Instance;
            ItemOnMap tool = Object.Instantiate(Content.Items[name].mapEntity.GetComponent<ItemOnMap>());
            village.AddItemNearPosition(tool, new Vector2I(village.levelMap.size / 2, village.levelMap.size / 2));
            Engine.PlayFrames(200);
            EquipFromToolList(tool);
            return tool.GetComponent<ToolInstance>();
        }

        /// <summary>
        /// A finished building of that name: its materials brought, its site placed where it
        /// fits nearest the centre, and every villager's time spent on it (turns ended between)
        /// until it stands. Null when no site could be placed.
        /// </summary>
        public static Building.Building StandingBuilding(string name, System.Func<Vector2I, bool> where = null)
        {
            Bring("Oak Log", 20);
            Bring("Reed Fiber", 20);
            Bring("Granite Stone", 20);
            Vector2I? position = FindSite(name, where);
            Building.Building site = position == null ? null : PlaceSite(name, position.Value);
            for (int turn = 0; site != null && site.IsBeingBuilt() && turn < 5; turn++)
            {
                foreach (Village.Villager villager in Village.Village.Instance.Villagers.ToArray())
                {
                    if (site.IsBeingBuilt() && villager.actionTime > 0)
                    {
                        WorkOnSite(site, villager.name.Replace("(Clone)", ""));
                    }
                }
                if (site.IsBeingBuilt())
                {
                    Bring("Berries", 10);
                    EndTurn();
                }
            }
            return site;
        }

        /// <summary>
        /// The building's details shown, then its production button (the farming panel's), with
        /// the selected villager; frames until the products have flown and the panel is free.
        /// </summary>
        public static void Produce(Building.Building building)
        {
            ShowBuildingDetails(building).farmingBuildingDetails.Farm(true);
            Engine.PlayFrames(10);
            Engine.PlayUntil(() => InteractionManager.Instance.UIInteractionPermitted, 5000);
            Engine.PlayFrames(200);
        }

        /// <summary>Quantity of that item in the village's stock.</summary>
        public static int Stock(string item)
        {
            return Village.Village.Instance.GetItemInstances().Where(i => i.item.name == item).Sum(i => i.quantity);
        }
    }
}
