using System;
using System.Linq;
using Jalmeria.Audio;
using Jalmeria.Journal;
using Jalmeria.Localization;
using Jalmeria.Map;
using Jalmeria.Objectives;
using Jalmeria.ProcGen;
using Jalmeria.Save;
using Jalmeria.Steam;
using Jalmeria.Tips;
using Jalmeria.UI;
using Jalmeria.UI.Dialog;
using Jalmeria.UI.MapUI;
using Jalmeria.UI.Options;
using Jalmeria.UI.SaveLoad;
using Jalmeria.UI.Tab;
using Jalmeria.UI.VillagerUI;
using Jalmeria.UI.Window;
using Jalmeria.Village.Manager;
using UnityEngine;
using UnityEngine.Events;

namespace Jalmeria.Example
{
    public static partial class Scenes
    {
        /// <summary>The title scene: the kept managers (on the first load only) and the title menus.</summary>
        private static void BuildTitle()
        {
            if (GlobalControl.Instance == null)
            {
                Content.Build();
                Content.BuildMap();
                Content.BuildHarvestables();
                Content.BuildModifiers();
                Content.BuildLevels();
                Content.BuildVillageContent();
                Add<GlobalControl>(g =>
                {
                    g.gameVersion = "1.0";
                    g.prefabDictionary = PrefabDictionary();
                });
                Add<LoadingManager>();
                Add<CampaignManager>(Content.Campaign);
                Add<RebindableData>();
                Add<AchievementManager>(Content.Achievements);
            }
            AddCommon();
            Add<MainMenuController>();
            Add<SurvivalMenu>(m =>
            {
                Content.SurvivalMenu(m);
                Content.SurvivalMenuButtons(m);
            });
            Add<TeamSelectionPanel>(p => Content.TeamPanel(p, Find<SurvivalMenu>().StartNewGame));
            Add<CampaignNewGameMenu>(Content.CampaignMenu);
            Add<SaveListPanel>();
            // The credits and the manual open from their title buttons.
            closed.Add(Add<CreditsPanel>().gameObject);
            closed.Add(Add<TutorialManual>(m =>
            {
                m.sprites = new[] { Content.Blank, Content.Blank, Content.Blank };
                m.textKeys = new[] { "TutorialPage1", "TutorialPage2", "TutorialPage3" };
            }).gameObject);
            Add<UI.TitleScreen.UsefulKeysPanel>(Content.UsefulKeys);
            Add<URLOpener>();
            // The check for a newer version, asked as the title shows.
            Add<NewItchioVersionDetection>();
        }

        /// <summary>The level scene: the village and its managers, the level's UI and panels.</summary>
        private static void BuildLevel()
        {
            AddCommon();
            Add<LevelController>(Content.Levels);
            Add<MainCamera>();
            Add<CameraLimits>(Content.CameraLimits);
            Add<Calendar>();
            foreach (Type type in new[]
            {
                typeof(MapInteractionManager), typeof(DefaultTool), typeof(SelectionTool), typeof(BuildTool), typeof(PlantTool),
                typeof(CraftTool), typeof(HouseTool), typeof(StoreTool), typeof(WindManager), typeof(StockManager),
                typeof(UnlocksManager), typeof(CrittersManager), typeof(StormManager), typeof(TipsManager), typeof(EventReportManager),
                typeof(ObjectiveManager), typeof(JournalManager), typeof(UIManager), typeof(TurnComponent), typeof(TabSelector),
                typeof(VillagerSelector), typeof(DragAndDropManager), typeof(ToolTipLayer), typeof(UIOnMapManager), typeof(EscMenu),
                typeof(EndTurnButton), typeof(GameOver), typeof(ScenarioVictoryPanel), typeof(SurvivalVictoryPanel),
            })
            {
                Add(type);
            }
            Add<UI.Tab.Content.PlantTabContent>(Content.PlantTab);
            Add<UI.Tab.Content.BuildTabContent>(Content.BuildTab);
            // The building details' site panel subscribes to its buttons' bars on waking.
            woken.Add(Add<BuildingDetails>(Content.BuildingDetails).gameObject);
            Content.FarmingBuildingPanel(Find<BuildingDetails>());
            // Its site and warehouse panels, woken with it, then close: a building of their kind opens one.
            woken.Add(Find<BuildingDetails>().buildingSiteDetails.gameObject);
            woken.Add(Find<BuildingDetails>().warehouseDetails.gameObject);
            Add<UI.Tab.Content.CraftTabContent>(Content.CraftTab);
            Add<UI.Tab.Content.HouseTabContent>(Content.HouseTab);
            // The HUD's previews of housing and food; the storage window opens on its key.
            Add<HousingPreview>(Content.HousingPreview);
            Add<FoodStockPreview>(Content.FoodStockPreview);
            closed.Add(Add<StorageWindow>(Content.StorageWindow).gameObject);
            Content.VillagerPanel(Find<VillagerSelector>());
            closed.Add(Add<CharacterWindow>(Content.CharacterWindow).gameObject);
            // The skills and journal windows close on the key that opens them.
            closed.Add(Add<SkillsWindow>(w => w.shortcut = "SkillsWindow").gameObject);
            Add<UI.Journal.JournalWindow>(w => w.shortcut = "JournalWindow");
            // The escape menu's save and load buttons open the save list.
            Add<SaveListPanel>();
            Add<HarvestDetailsPanel>(Content.HarvestPanel);
            // The panels a click on a hand-sown seed or a special action entity opens.
            Add<UI.Tab.Content.HandSownSeedDetails>(Content.SeedDetails);
            Add<UI.Tab.Content.SpecialActionEntityDetails>();
            // The harvest tooltip shows when the pointer rests on what can be harvested.
            closed.Add(Add<HarvestTooltip>(Content.HarvestTooltip).gameObject);
            Add<ObjectivesWindow>(Content.ObjectivesWindow);
            Add<ProcGenManager>(p =>
            {
                p.levelMapPrefab = Content.LevelMapPrefab;
                p.emptyMapCellPrefab = Content.MapCellPrefab;
            });
            Content.TipsManager(Find<TipsManager>());
            Find<CrittersManager>().crittersData = Content.Critters;
            Content.Night(Find<TurnComponent>(), Find<WindManager>(), Find<StormManager>());
            // The HUD shows once the team has landed.
            UIManager ui = Find<UIManager>();
            Content.UiCanvas(ui);
            ui.uiObjects = new[] { Find<TabSelector>().gameObject, Find<EndTurnButton>().gameObject };
            closed.UnionWith(ui.uiObjects);
            // The objectives window opens on a scenario's start, the victory panel on its win.
            closed.Add(Find<ObjectivesWindow>().gameObject);
            closed.Add(Find<ScenarioVictoryPanel>().gameObject);
            // The escape menu opens from its wheel button; the villager panels open when the game shows them.
            Content.EscMenu(Find<EscMenu>());
            Add<EscMenuButton>(b => Content.EscMenuButton(b, Find<EscMenu>()));
            Add<VillagerDialogPanel>();
            Add<VillagerDeathPanel>(Content.DeathPanel);
            Add<Village.Village>(v =>
            {
                // The HUD's objectives button, the village's and the UI's, toggles the objectives window.
                UnityEngine.UI.Button objectives = Parts<UnityEngine.UI.Button>(ui, 1)[0];
                objectives.onClick.AddListener(Find<ObjectivesWindow>().ToggleWindow);
                v.toggleObjectivesWindowButton = ui.toggleObjectivesWindowButton = objectives.gameObject;
                v.emptyLevelMapPrefab = Content.LevelMapPrefab;
                v.skeletonEntity = Content.SkeletonEntity;
                Content.SteamStats(v);
            });
            // The developers' cheat codes.
            Add<CheatCodeManager>(Content.Cheats);
        }

        /// <summary>
        /// The debug scene: the developers' test scripts on their keys, over a flat map of 16 cells a
        /// side and a copy of the map generator (seed 1234). Alpha0 to Alpha6 generate a new map of
        /// side 1 to 64, Space the same map again and the camera's travelling; the arrows move the
        /// camera, Z and X zoom it in and out. A walks a sprite across the cells and flies another
        /// along a path, B puts the flown one back; the generator's state is hidden while H is held.
        /// </summary>
        private static void BuildDebug()
        {
            AddCommon();
            LevelMap map = UnityEngine.Object.Instantiate(Content.LevelMapPrefab);
            map.Init(16);
            MapGenerator generator = UnityEngine.Object.Instantiate(Content.MapGenerator);
            generator.levelMap = map;
            generator.seed = "1234";
            Camera camera = Add<Camera>(c => c.gameObject.AddComponent<Animator>());
            camera.gameObject.AddComponent<CameraTravelling>();
            ProcGenRuntimeControls controls = Add<ProcGenRuntimeControls>(c =>
            {
                c.newMapKeyCodes = Enumerable.Range(0, 7).Select(i => KeyCode.Alpha0 + i).ToArray();
                c.moveKeyCodes = new[] { KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow };
                c.moveDirections = new[] { new Vector2I(0, 1), new Vector2I(0, -1), new Vector2I(-1, 0), new Vector2I(1, 0) };
                c.zoomKeyCodes = new[] { KeyCode.Z, KeyCode.X };
                c.zoomAmounts = new[] { 0.5f, 2f };
                c.moveAmount = 0.1f;
                c.mapGenerator = generator;
                c.mainCamera = camera;
            });
            Add<TestAnimMove>(m =>
            {
                m.gameObject.AddComponent<SpriteRenderer>();
                m.levelMap = map;
                m.startCellCoords = new Vector2I(8, 8);
                m.directionInCell = new Vector2I(1, 0);
                m.speed = 0.5f;
                m.distBeforeCellChange = 5f;
            });
            Add<TestDOTween>(t =>
            {
                t.transform.position = new Vector3(1f, 2f, 0f);
                t.gameObject.AddComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
                t.dest = new Vector2(11f, 2f);
                t.dy = 4f;
                t.duration = 0.2f;
            });
            Add<TestWind>(w => w.levelMap = map);
            Add<ActionOnKeyPress>(press =>
            {
                ActionOnKeyRelease release = press.gameObject.AddComponent<ActionOnKeyRelease>();
                press.key = release.key = KeyCode.H;
                press.action = new UnityEvent();
                press.action.AddListener(() => controls.stateText.gameObject.SetActive(false));
                release.action = new UnityEvent();
                release.action.AddListener(() => controls.stateText.gameObject.SetActive(true));
            });
        }

        /// <summary>What every scene holds: the scene's own managers and dialogs.</summary>
        private static void AddCommon()
        {
            Add<GameConstants>(Content.Constants);
            Add<LocalizationManager>();
            Add<Database>(Content.Database);
            Add<AudioManager>();
            Add<ScreenManager>();
            Add<MapRaycaster>();
            Add<InteractionManager>();
            Add<DialogManager>();
        }


        /// <summary>Several parts of one kind under the owner, as a scene's list of them would hold.</summary>
        public static T[] Parts<T>(Component owner, int count) where T : Component
        {
            T[] parts = new T[count];
            for (int i = 0; i < count; i++)
            {
                GameObject go = new GameObject(typeof(T).Name + " " + i);
                go.transform.SetParent(owner.transform, false);
                parts[i] = go.AddComponent<T>();
            }
            return parts;
        }
    }
}
