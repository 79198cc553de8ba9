using System.Collections.Generic;
using System.Linq;
using Jalmeria.Building;
using Jalmeria.Map;
using Jalmeria.UI;
using Jalmeria.UI.Build;
using Jalmeria.UI.Tab;
using Jalmeria.UI.Tab.Content;
using Jalmeria.UI.Tab.Content.Selection;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalmeria.Example
{
    public static partial class Play
    {
        /// <summary>The build tab's item chosen: the tab opens on its default group.</summary>
        public static BuildTabContent OpenBuildTab()
        {
            TabSelector selector = Scenes.Find<TabSelector>();
            if (selector.SelectedTabItem != Content.BuildTabItem)
            {
                selector.SelectedTabItem = Content.BuildTabItem;
            }
            Engine.PlayFrames(2);
            return Scenes.Find<BuildTabContent>();
        }

        /// <summary>
        /// The build tab opened, then, unless the building is already selected, its group's button
        /// clicked and the building's button in the group's list; false when the list has no
        /// button for it.
        /// </summary>
        public static bool SelectBuilding(string name)
        {
            BuildTabContent tab = OpenBuildTab();
            Building.Building building = Content.Buildings[name];
            if (tab.SelectedBuilding == building)
            {
                return true;
            }
            BuildingGroup group = Content.BuildingList.groups.First(g => g.buildings.Contains(building));
            tab.GetBuildingGroupButton(group).Click();
            Engine.PlayFrame();
            BuildingButton button = tab.buildingListContainer.GetComponentsInChildren<BuildingButton>().FirstOrDefault(b => b.building == building);
            if (button == null)
            {
                return false;
            }
            button.Click();
            Engine.PlayFrame();
            return true;
        }

        /// <summary>
        /// The next button of the tab's material selector for that part clicked until it shows the
        /// item; false when none of its choices is that item.
        /// </summary>
        public static bool ChooseMaterial(int part, string item)
        {
            BuildTabContent tab = Scenes.Find<BuildTabContent>();
            Jalmeria.UI.Material.RequiredMaterialSelector selector = tab.requiredElementMaterialList.transform.GetChild(part).GetComponent<Jalmeria.UI.Material.RequiredMaterialSelector>();
            for (int i = 0; i < 20; i++)
            {
                if (selector.GetSelectedFrame().GetItemInfo().item.name == item)
                {
                    return true;
                }
                selector.SelectNext();
            }
            return false;
        }

        /// <summary>
        /// The cell to hover so that the build tool's ghost of the building (unturned) starts at
        /// the position: the tool centres the ghost on the hovered cell.
        /// </summary>
        public static Vector2I HoverCellFor(string name, Vector2I position)
        {
            PhysicsModelSize(name, out int width, out int height);
            return new Vector2I(position.x + width / 2, position.y + height / 2);
        }

        /// <summary>
        /// The building selected, its build button clicked (which checks the materials and takes
        /// the build tool), the pointer moved onto the cell that puts the ghost at the position,
        /// then a left click there: the tool starts the site if the cell is valid. The new site,
        /// or null when none was placed.
        /// </summary>
        public static Building.Building PlaceSite(string name, Vector2I position)
        {
            if (!SelectBuilding(name))
            {
                return null;
            }
            BuildTabContent tab = Scenes.Find<BuildTabContent>();
            List<Building.Building> before = Buildings(name);
            tab.OnBuildButtonClicked();
            Engine.PlayFrame();
            MapCell cell = Village.Village.Instance.levelMap.GetCell(HoverCellFor(name, position));
            cell.OnPointerEnter(new PointerEventData(null));
            Engine.PlayFrame();
            cell.OnPointerDown(new PointerEventData(null) { button = PointerEventData.InputButton.Left });
            cell.OnPointerUp(new PointerEventData(null) { button = PointerEventData.InputButton.Left });
            Engine.PlayFrames(60);
            cell.OnPointerExit(new PointerEventData(null));
            Engine.PlayFrame();
            return Buildings(name).Except(before).FirstOrDefault();
        }

        /// <summary>The feedback lines the build tool shows for the ghost it last placed.</summary>
        public static string[] BuildFeedback()
        {
            return Scenes.Find<Village.Manager.BuildTool>().feedbackContainer.GetComponentsInChildren<Localization.LocalizedUIText>(true).Select(t => t.Key).ToArray();
        }

        /// <summary>
        /// The site's details opened, as selecting it shows them, and the site panel's button that
        /// spends the most the villager can (or the one-hour button); frames until the elements
        /// have appeared, the panel is free again and what a finished building sets flying has
        /// landed. The hours the villager spent.
        /// </summary>
        public static int WorkOnSite(Building.Building site, string villager, bool oneHour = false)
        {
            Village.Villager worker = SelectVillager(villager);
            int time = worker.actionTime;
            BuildingDetails details = ShowBuildingDetails(site);
            BuildingSiteDetails panel = details.buildingSiteDetails;
            if (oneHour)
            {
                panel.UseSpend1HourButton();
            }
            else
            {
                panel.UseSpendMaxTimeButton();
            }
            Engine.PlayUntil(() => InteractionManager.Instance.UIInteractionPermitted, 5000);
            // A finished warehouse takes in the loose items nearby: they fly there.
            Engine.PlayFrames(300);
            return time - worker.actionTime;
        }

        /// <summary>
        /// The open tab closed, then a left click on the building's centre cell: the map tool shows
        /// the building's details panel.
        /// </summary>
        public static BuildingDetails ShowBuildingDetails(Building.Building building)
        {
            Scenes.Find<TabSelector>().SelectedTabItem = null;
            Engine.PlayFrame();
            ClickCell(MapUtility.GetCenterPosition(building), PointerEventData.InputButton.Left);
            Engine.PlayFrames(2);
            return Scenes.Find<BuildingDetails>();
        }

        /// <summary>
        /// The building's details shown, the pointer rested on the recycle (or repair) button
        /// until its tooltip tells the cost, then a click on it with the selected villager, and
        /// the pointer taken away; frames until the products have flown.
        /// </summary>
        public static void RecycleOrRepair(Building.Building building, string villager, bool repair)
        {
            SelectVillager(villager);
            BuildingDetailsFirstPanel panel = ShowBuildingDetails(building).firstPanel;
            RepairRecycleCommon action = repair ? (RepairRecycleCommon)panel.repairTooltip : panel.recycleTooltip;
            ToolTipDisplayer displayer = panel.GetComponentsInChildren<ToolTipDisplayer>(true).First(d => d.toolTipContent == action.gameObject);
            displayer.OnPointerEnter(new PointerEventData(null));
            Engine.PlayFrames(30);
            displayer.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            displayer.OnPointerExit(new PointerEventData(null));
            Engine.PlayFrames(200);
        }

        /// <summary>
        /// Items of that name brought to the village, as a harvest brings its products: dropped
        /// near the island's centre and flown to the stock; then frames until they have landed.
        /// </summary>
        public static void Bring(string item, int quantity)
        {
            LevelMap map = Village.Village.Instance.levelMap;
            ItemOnMap onMap = Object.Instantiate(Content.Items[item].mapEntity).GetComponent<ItemOnMap>();
            onMap.Quantity = quantity;
            Village.Village.Instance.AddItemsNearPosition(new[] { onMap }, new Vector2I(map.size / 2, map.size / 2));
            Engine.PlayFrames(200);
        }

        /// <summary>The village's buildings of that name on the map, sites included.</summary>
        public static List<Building.Building> Buildings(string name)
        {
            return Village.Village.Instance.levelMap.ListMapEntitiesWithComponent<Building.Building>(false)
                .Where(b => b != null && !b.ghost && !b.MarkedForDestroy && b.name.Replace("(Clone)", "") == name).ToList();
        }

        /// <summary>
        /// The first position, nearest the island's centre, where the building's constraints hold
        /// and nothing stands in its way, as the build tool checks them; null when there is none.
        /// </summary>
        public static Vector2I? FindSite(string name, System.Func<Vector2I, bool> also = null)
        {
            LevelMap map = Village.Village.Instance.levelMap;
            Building.Building prefab = Content.Buildings[name];
            PhysicsModelSize(name, out int width, out int height);
            Vector2I centre = new Vector2I(map.size / 2, map.size / 2);
            IEnumerable<Vector2I> positions = Enumerable.Range(0, map.size - width + 1)
                .SelectMany(x => Enumerable.Range(0, map.size - height + 1).Select(y => new Vector2I(x, y)))
                .OrderBy(p => p.DistanceSquare(centre));
            foreach (Vector2I p in positions)
            {
                if (IsFreeSite(prefab, p) && (also == null || also(p)))
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>Whether the building's constraints hold at the position and nothing there collides with it.</summary>
        public static bool IsFreeSite(Building.Building prefab, Vector2I position)
        {
            LevelMap map = Village.Village.Instance.levelMap;
            // The check sets the renderer's altitude for a ghost; the prefab's is put back.
            Map.Renderer.BuildingRenderer renderer = prefab.GetComponent<Map.Renderer.BuildingRenderer>();
            (bool forced, int altitude) = (renderer.useForcedAltitude, renderer.forcedAltitude);
            bool valid = BuildingUtility.ManageConstraints(prefab, map, position, false, out List<string> feedback);
            (renderer.useForcedAltitude, renderer.forcedAltitude) = (forced, altitude);
            if (!valid)
            {
                return false;
            }
            MapUtility.GetCollidingEntities(map, prefab, position.x, position.y, out bool[][] mask, out List<MapEntity> overridden, true);
            for (int i = 0; i < mask.Length; i++)
            {
                for (int j = 0; j < mask[i].Length; j++)
                {
                    if (mask[i][j] || map.GetCell(position.x + i, position.y + j).IsHoldForInteraction)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private static void PhysicsModelSize(string name, out int width, out int height)
        {
            Building.Building prefab = Content.Buildings[name];
            width = prefab.physicsModel.Width;
            height = prefab.physicsModel.Height;
        }
    }
}
