using System;
using System.Collections.Generic;
using System.Linq;
using Jalmeria.Building;
using Jalmeria.Building.Constraint;
using Jalmeria.Item.Material;
using Jalmeria.Map;
using Jalmeria.Map.Graphics;
using Jalmeria.Map.Physics;
using Jalmeria.Map.Renderer;
using Jalmeria.Recipe;
using Jalmeria.UI;
using Jalmeria.UI.Build;
using Jalmeria.UI.Tab;
using Jalmeria.UI.Tab.Content;
using Jalmeria.Village.Manager;
using UnityEngine;
using UnityEngine.UI;
using Part = Jalmeria.Map.Physics.Physics.FloorPartEnum;

namespace Jalmeria.Example
{
    /// <summary>
    /// The buildings: one of each kind, in the build tab's groups. A building is a grid of one-cell
    /// elements: a base shown from the site's start, walls, and a roof on the second floor, whose
    /// materials and hours add up to the building's. Each cell has a constraint object telling what
    /// the ground under it must be.
    /// </summary>
    public static partial class Content
    {
        /// <summary>The buildings by name: Dwelling, Warehouse, Workshop, Fishing Building, Mine, Quarry.</summary>
        public static Dictionary<string, Building.Building> Buildings;
        /// <summary>The construction processes by name; their requirements are material categories.</summary>
        public static Dictionary<string, ConstructiveProcess> Processes;
        /// <summary>The build tool's markers: a valid cell, an invalid cell, a cell the fishing building fishes.</summary>
        public static MapEntity ValidSiteCell, InvalidSiteCell, FishingZoneCell;
        /// <summary>The build tab's item under the tab selector: opens the tab with the build tool.</summary>
        public static TabItem BuildTabItem;

        /// <summary>The attributes a building's structure and warmth are computed from.</summary>
        public const string StructureAttribute = "Solidity", ThermalAttribute = "Warmth";

        private static Dictionary<string, GameObject> constraintKinds;

        static partial void BuildBuildings()
        {
            Buildings = new Dictionary<string, Building.Building>();
            Processes = new Dictionary<string, ConstructiveProcess>();
            ValidSiteCell = Entity<MapEntity>("Valid Site Cell", 2, 0, go => Simple(go));
            InvalidSiteCell = Entity<MapEntity>("Invalid Site Cell", 2, 0, go => Simple(go));
            FishingZoneCell = Entity<MapEntity>("Fishing Zone Cell", 2, 0, go => Simple(go));

            // Bare rock gives stone when a quarry digs it.
            Harvest(MapEntities["Granite Bedrock"].gameObject, "Mining", 3, "Granite Stone 1");
            Harvest(MapEntities["Shale Bedrock"].gameObject, "Mining", 3, "Shale Stone 1");

            constraintKinds = new Dictionary<string, GameObject>
            {
                ["Free"] = Constraint("Free Ground"),
                ["Dry"] = Constraint("Dry Flat Ground", typeof(NoWaterConstraint), typeof(ReferenceAltitudeConstraint)),
                ["Ore"] = Constraint("Ore Vein Ground", typeof(NoWaterConstraint), typeof(ReferenceAltitudeConstraint), typeof(OreVeinConstraint)),
                ["Dig"] = Constraint("Diggable Ground", typeof(NoWaterConstraint), typeof(DiggableConstraint)),
                ["First"] = Constraint("First Diggable Ground", typeof(NoWaterConstraint), typeof(DiggableConstraint)),
                ["Sea"] = Constraint("Sea Water", typeof(WaterDepthConstraint), typeof(ReferenceAltitudeConstraint)),
            };
            constraintKinds["First"].GetComponent<DiggableConstraint>().firstCellToDig = true;
            WaterDepthConstraint sea = constraintKinds["Sea"].GetComponent<WaterDepthConstraint>();
            sea.requireSea = true;
            sea.min_depth_before_adjusting = 1;
            sea.max_depth_before_adjusting = -1;
            sea.min_depth_after_adjusting = -1;
            sea.max_depth_after_adjusting = 30;

            // Processes: the categories of their two parts, the part names, the wind they stand.
            Process("Timber and Thatch", "Wood", "Fiber", "Frame", "Roof", 3);
            Process("Timber and Stone", "Wood", "Stone", "Frame", "Walls", 5);

            // Layouts, one row of letters per line of cells along the building's height:
            // B a cell with base, walls and roof; M a cell marked only (dug or left free); the
            // constraint letters: D dry flat ground, O an ore vein, S sea water, Q diggable, F the
            // first diggable cell, - no constraint.
            Building.Building dwelling = NewBuilding("Dwelling", "Timber and Thatch", new[] { "BB", "BB" }, new[] { "DD", "DD" }, 1f, b =>
            {
                Dwelling d = b.gameObject.AddComponent<Dwelling>();
                d.comfort = 1;
                d.villagers = new Village.Villager[2];
            });
            Building.Building warehouse = NewBuilding("Warehouse", "Timber and Stone", new[] { "BB" }, new[] { "DD" }, 1f, b =>
                b.gameObject.AddComponent<Warehouse>().storageSlots = Enumerable.Range(0, 8).Select(i => new StorageSlot()).ToArray());
            Building.Building workshop = NewBuilding("Workshop", "Timber and Stone", new[] { "B", "B" }, new[] { "D", "D" }, 1.5f, b =>
                b.gameObject.AddComponent<Workshop>().itemGroup = Items["Stone Axe"].group);
            Building.Building fishing = NewBuilding("Fishing Building", "Timber and Thatch", new[] { "BB" }, new[] { "DS" }, 1f, b =>
            {
                FishingBuilding f = Producer(b.gameObject.AddComponent<FishingBuilding>(), "Fishing", "FishingBuildingInactive", "FishButton");
                f.areaRadius = 3;
                f.maxFishQtyInOneHour = 2;
                f.fishQtyInAreaToQtyFishedFactor = 0.5f;
                f.allowedProducts = new[] { OnMap("Fish") };
            });
            Building.Building mine = NewBuilding("Mine", "Timber and Stone", new[] { "BB" }, new[] { "OD" }, 2f, b =>
                Producer(b.gameObject.AddComponent<Mine>(), "Mining", "MineInactive", "MineButton"));
            Building.Building quarry = NewBuilding("Quarry", "Timber and Stone", new[] { "MMMMM", "MMMMM", "MMBMM", "MMMMM", "MMMMM" },
                new[] { "-----", "-FQQ-", "-QDQ-", "-QQQ-", "-----" }, 4f, b =>
                Producer(b.gameObject.AddComponent<Quarry>(), "Mining", "QuarryInactive", "QuarryButton"));
            // A mine is dug with what a workshop makes: it is unlocked once a workshop stands.
            mine.unlockWorkshopReqs = new[] { new WorkshopRequirement { workshopPrefab = workshop.GetComponent<Workshop>() } };

            BuildingList.groups = new[]
            {
                new BuildingGroup { name = "Housing", buildings = new[] { dwelling } },
                new BuildingGroup { name = "Storage", buildings = new[] { warehouse } },
                new BuildingGroup { name = "Crafting", buildings = new[] { workshop } },
                new BuildingGroup { name = "Production", buildings = new[] { fishing, mine, quarry } },
            };
        }

        /// <summary>
        /// The level's build tab: a group button for each building group (housing first, the
        /// default), the structure and warmth attributes, the build tool's cell markers, and a tab
        /// item under the tab selector that opens the tab.
        /// </summary>
        public static void BuildTab(BuildTabContent tab)
        {
            tab.structureAttributeName = StructureAttribute;
            tab.thermalAttributeName = ThermalAttribute;
            tab.notEnoughMaterialBackgroundColor = Color.red;
            tab.buildingGroupButtons = BuildingList.groups.Select(g =>
            {
                GameObject go = new GameObject(g.name);
                go.transform.SetParent(tab.transform, false);
                go.AddComponent<Button>();
                go.AddComponent<FMODUnity.StudioEventEmitter>();
                BuildingGroupButton button = go.AddComponent<BuildingGroupButton>();
                button.buildingGroupName = g.name;
                button.icon = go.AddComponent<Image>();
                button.defaultIcon = button.selectedIcon = Blank;
                return button;
            }).ToArray();
            tab.defaultGroupButton = tab.buildingGroupButtons[0];
            // The rows of a part's bars and material choice flash their background when short.
            tab.requiredElementBarsPrefab = Scenes.Prefab<BuildingRequiredElementBars>("Required Element Bars", b =>
            {
                b.gameObject.AddComponent<Image>();
                b.structureBar = Stars("Structure", b.transform, 5);
                b.thermalBar = Stars("Warmth", b.transform, 5);
            });
            tab.mainStructureBar = Stars("Structure", tab.transform, 10);
            tab.mainThermalBar = Stars("Warmth", tab.transform, 10);
            tab.requiredElementMaterialPrefab = Scenes.Prefab<BuildingMaterialSelector>("Building Material Selector", m => m.gameObject.AddComponent<Image>());
            // A locked building shows the skill and the workshop that unlock it, in a section of their own.
            tab.unlockRequirementsSection = UiObject("Unlock Requirements", tab.transform);
            tab.unlockRequirementsContainer = UiObject("Requirements", tab.unlockRequirementsSection.transform).transform;
            tab.buildingRequirementPrefab = Scenes.Prefab<BuildingIcon>("Building Requirement Icon", i => i.gameObject.AddComponent<ToolTipDisplayer>());

            BuildTool tool = Scenes.Find<BuildTool>();
            tool.buildTabContent = tab;
            tool.validBuildingCellEntityPrefab = ValidSiteCell;
            tool.invalidBuildingCellEntityPrefab = InvalidSiteCell;
            tool.fishingZoneEntityPrefab = FishingZoneCell;

            TabSelector selector = Scenes.Find<TabSelector>();
            GameObject item = new GameObject("Build Tab");
            item.transform.SetParent(selector.transform, false);
            BuildTabItem = item.AddComponent<TabItem>();
            BuildTabItem.titleKey = "BuildTabTitle";
            BuildTabItem.content = tab;
            // The tab opens on the default tool: the build tool is taken by the build button, once the materials are there.
            BuildTabItem.mapInteractionTool = Scenes.Find<DefaultTool>();
        }

        /// <summary>
        /// The building details panel: the first panel with the building's image, its structure
        /// and warmth stars, the repair and recycle buttons with their tooltips; the
        /// site panel with its three buttons, each filling a bar under a growing mask while the
        /// villager works.
        /// </summary>
        public static void BuildingDetails(UI.BuildingDetails details)
        {
            BuildingDetailsFirstPanel first = UiObject("First Panel", details.transform).AddComponent<BuildingDetailsFirstPanel>();
            details.firstPanel = first;
            first.buildingImage = UiObject("Building Image", first.transform).AddComponent<Image>();
            first.buildingImage.gameObject.AddComponent<OptimalSizeImage>();
            first.structureIndicator = Stars("Structure", first.transform, 10);
            first.thermicIndicator = Stars("Warmth", first.transform, 10);
            first.repairTooltip = UiObject("Repair Tooltip", first.transform).AddComponent<UI.Tab.Content.Selection.RepairTooltip>();
            first.repairTooltip.requiredMaterialPrefab = Scenes.Prefab<UI.Material.RequiredMaterialFrame>("Repair Material Frame", f => f.gameObject.AddComponent<Image>());
            first.repairTooltip.notEnoughMaterialBackgroundColor = Color.red;
            first.repairButton = ActionButton("Repair Button", first.transform, first.repairTooltip);
            first.recycleTooltip = UiObject("Recycle Tooltip", first.transform).AddComponent<UI.Tab.Content.Selection.RecycleTooltip>();
            ActionButton("Recycle Button", first.transform, first.recycleTooltip);

            BuildingSiteDetails site = UiObject("Building Site Details", details.transform).AddComponent<BuildingSiteDetails>();
            details.buildingSiteDetails = site;
            site.spend1HButton = SpendButton("Spend One Hour", site.transform);
            site.spend5HButton = SpendButton("Spend Five Hours", site.transform);
            site.spendMaxTimeButton = SpendButton("Spend Most", site.transform);
            site.elementAppearanceDuration = 0.1f;

            details.warehouseDetails = UiObject("Warehouse Details", details.transform).AddComponent<WarehouseDetails>();
            details.warehouseDetails.storedItemFramePrefab = Scenes.Prefab<UI.Store.StoredItemFrame>("Warehouse Item Frame", f => f.gameObject.AddComponent<ToolTipDisplayer>());
        }

        /// <summary>A button whose tooltip, shown while the pointer rests on it, tells the action's cost; a click does it.</summary>
        private static Button ActionButton(string name, Transform parent, UI.Tab.Content.Selection.RepairRecycleCommon action)
        {
            Button button = UiObject(name, parent).AddComponent<Button>();
            button.gameObject.AddComponent<ToolTipDisplayer>().toolTipContent = action.gameObject;
            action.gameObject.SetActive(false);
            button.onClick.AddListener(() => action.DoAction(true));
            return button;
        }

        private static Button SpendButton(string name, Transform parent)
        {
            GameObject button = UiObject(name, parent);
            GameObject fill = UiObject(name + " Fill", button.transform);
            fill.AddComponent<Mask>();
            fill.AddComponent<ProgressBarAnim>();
            UiObject("Fill", fill.transform).AddComponent<Image>();
            return button.AddComponent<Button>();
        }

        /// <summary>A star bar of that many stars, each worth two.</summary>
        private static BuildingStarBar Stars(string name, Transform parent, int stars)
        {
            BuildingStarBar bar = UiObject(name, parent).AddComponent<BuildingStarBar>();
            Scenes.Parts<Image>(bar, stars);
            return bar;
        }

        private static GameObject Constraint(string name, params Type[] kinds)
        {
            GameObject go = Scenes.Prefab<Transform>(name).gameObject;
            foreach (Type kind in kinds)
            {
                go.AddComponent(kind);
            }
            return go;
        }

        private static void Process(string name, string firstCategory, string secondCategory, string firstPart, string secondPart, int windResistance)
        {
            MapEntity[] rubbles1x1 = { Rubble1x1 }, rubbles2x2 = { Rubble2x2 };
            Processes[name] = Scenes.Prefab<ConstructiveProcess>(name, p =>
            {
                p.type = ConstructiveProcess.ConstructiveProcessType.Building;
                p.materialRequirements = new[] { firstCategory, secondCategory }.Select(c => new MaterialRequirement { category = categories[c] }).ToArray();
                p.names = new[] { firstPart, secondPart };
                p.globalImage = Blank;
                p.images = new[] { Blank, Blank };
                // Structure: a base per part plus the solidity of the material chosen; warmth: a base per part.
                p.attributeCalculations = new[]
                {
                    new AttributeCalculations { attributeName = StructureAttribute, calculations = new[] { Calculation(1, true), Calculation(0, true) } },
                    new AttributeCalculations { attributeName = ThermalAttribute, calculations = new[] { Calculation(1, false), Calculation(1, false) } },
                };
                p.windResistance = windResistance;
                p.rubbles1x1 = rubbles1x1;
                p.rubbles2x2 = rubbles2x2;
            });
        }

        private static AttributeCalculation Calculation(int amount, bool addMaterialAttribute)
        {
            return new AttributeCalculation { amount = amount, addMaterialAttribute = addMaterialAttribute };
        }

        /// <summary>
        /// A building from its layout: each B cell gets a base (used in the site, free), walls (one
        /// of the first part, the given hours) and a roof on floor 2 (one of the second part, half
        /// an hour); each M cell a free marker. Its time and materials are the elements' sums.
        /// </summary>
        private static Building.Building NewBuilding(string name, string process, string[] layout, string[] constraints, float wallHours, Action<Building.Building> kind)
        {
            ConstructiveProcess p = Processes[process];
            BuildingElement marker = Element(name + " Marker", p, 0, 0, 0, true, false, false);
            BuildingElement floor = Element(name + " Base", p, 0, 0, 0, true, false);
            BuildingElement walls = Element(name + " Walls", p, 1, 0, wallHours, false, true);
            BuildingElement roof = Element(name + " Roof", p, 0, 1, 0.5f, false, true);
            int width = layout[0].Length, height = layout.Length;
            Building.Building building = Scenes.Prefab<Building.Building>(name, b =>
            {
                b.firstFloor = 1;
                b.physicsModel = b.GetComponent<PhysicsModel>();
                b.icon = Blank;
                b.buildingProcess = p;
                b.allowedRotation = Building.Building.AllowedRotation.ALL;
                b.unlockSkillReq = new SkillRequirement();
                b.unlockWorkshopReqs = new WorkshopRequirement[0];
                for (int x = 0; x < width; x++)
                {
                    for (int y = 0; y < height; y++)
                    {
                        if (layout[y][x] == 'B')
                        {
                            Place(b, floor, x, y, 1);
                            Place(b, walls, x, y, 1);
                            Place(b, roof, x, y, 2);
                        }
                        else
                        {
                            Place(b, marker, x, y, 1);
                        }
                    }
                }
                b.constraints = Enumerable.Range(0, width).Select(x => new GameObjectArray
                {
                    values = Enumerable.Range(0, height).Select(y => constraintKinds[ConstraintKind(constraints[y][x])]).ToArray(),
                }).ToArray();
                b.UpdatePhysicsModel(width, height);
                b.SortElements();
                b.UpdateFloorCount();
                b.requiredBuildTime = BuildingUtility.GetRequiredBuildTime(b);
                b.gameObject.AddComponent<BuildingRenderer>();
                kind(b);
            });
            Buildings[name] = building;
            return building;
        }

        private static string ConstraintKind(char letter)
        {
            switch (letter)
            {
                case 'D': return "Dry";
                case 'O': return "Ore";
                case 'S': return "Sea";
                case 'Q': return "Dig";
                case 'F': return "First";
                default: return "Free";
            }
        }

        private static void Place(Building.Building building, BuildingElement element, int x, int y, int floor)
        {
            GameObject go = new GameObject(element.name);
            go.transform.SetParent(building.transform, false);
            BuildingElementInstance instance = go.AddComponent<BuildingElementInstance>();
            instance.buildingElement = element;
            instance.relativePosition = new Vector2I(x, y);
            instance.floor = floor;
        }

        /// <summary>
        /// An element of one cell; a damageable one has a damaged version of its own. Every element
        /// takes its whole cell from other buildings; a solid one also fills its cell's centre, where
        /// trees and rocks stand.
        /// </summary>
        private static BuildingElement Element(string name, ConstructiveProcess process, float first, float second, float hours, bool usedInSite, bool damageable, bool solid = true)
        {
            return Scenes.Prefab<BuildingElement>(name, e =>
            {
                e.entities = new[] { ElementEntity(name, solid ? Part.Center | Part.Overall : Part.Overall) };
                e.constructiveProcess = process;
                e.materialQuantities = new[] { first, second };
                e.otherRequiredItems = new MaterialRequirement[0];
                e.requiredTime = hours;
                e.usedInSite = usedInSite;
                if (damageable)
                {
                    e.damagedVersion = Scenes.Prefab<BuildingElement>("Damaged " + name, d =>
                    {
                        d.entities = new[] { ElementEntity("Damaged " + name, Part.Center | Part.Overall) };
                        d.constructiveProcess = process;
                        d.materialQuantities = e.materialQuantities;
                        d.otherRequiredItems = new MaterialRequirement[0];
                    });
                }
            });
        }

        /// <summary>The element's one-cell map entity: its physics fills the part given, its graphics show one blank sprite.</summary>
        private static BuildingElementEntity ElementEntity(string name, Part part)
        {
            MultiCellRendererGraphics graphics = Scenes.Prefab<MultiCellRendererGraphics>(name + " Graphics", g =>
            {
                g.Width = 1;
                g.Height = 1;
                g.GetComponentInChildren<SpriteRenderer>(true).sprite = Blank;
            });
            return Scenes.Prefab<BuildingElementEntity>(name + " Entity", e =>
            {
                e.firstFloor = 1;
                e.physicsModel = e.gameObject.AddComponent<PhysicsModel>();
                e.physicsModel.Init(1, 1);
                e.physicsModel.SetSpacesAt(0, 0, new[] { new PhysicalSpace { part = part } });
                e.gameObject.AddComponent<MultiCellRenderer>().graphics = graphics;
            });
        }

        private static T Producer<T>(T producer, string skill, string inactiveKey, string actionKey) where T : FarmingBuilding
        {
            producer.skillRequirement = new SkillRequirement { skill = Skills[skill] };
            producer.inactiveMessageKey = inactiveKey;
            producer.actionButtonKey = actionKey;
            return producer;
        }
    }
}
