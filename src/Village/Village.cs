/*
 * Runs the village side of a game level as a scene singleton: it builds or loads the map,
 * registers buildings and villagers, and drives each turn. Startup goes Awake, then Start, then
 * the AsyncInit coroutine, which spreads its work over frames while the loading screen advances
 * and sets run only at its end. A turn flows through three calls in order. EndTurn creates the
 * turn report and starts the night animation. PerformNextTurn handles eating, resting, deaths and
 * plant and animal evolution, and fills that same report. FinishNewTurnProcess checks for defeat
 * and hands the report to the journal. Items produced on the map go to a stock slot, merge into a
 * matching item, or fly to the nearest free cell found by a spiral search.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using Jalmeria.Audio;
using Jalmeria.Building;
using Jalmeria.Item;
using Jalmeria.Item.Tool;
using Jalmeria.Journal;
using Jalmeria.Localization;
using Jalmeria.Map;
using Jalmeria.Map.Plant;
using Jalmeria.Objectives;
using Jalmeria.ProcGen;
using Jalmeria.Recipe;
using Jalmeria.Save;
using Jalmeria.Steam;
using Jalmeria.Storm;
using Jalmeria.Tips;
using Jalmeria.UI;
using Jalmeria.UI.Dialog;
using Jalmeria.UI.MapUI;
using Jalmeria.UI.Tab;
using Jalmeria.UI.VillagerUI;
using Jalmeria.UI.Window;
using Jalmeria.Village.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.Village
{ 
	using Building = Jalmeria.Building.Building;

	public class Village : MonoBehaviour
	{
		public enum DeathCause
		{
			Starvation,
			Hypothermia
		}
	
		/// <summary>
		/// Reasons stored beside each amount in a villager's turn report, in the
		/// healthVariationCauses list that PerformNextTurn creates empty for every villager.
		/// </summary>
		public enum HealthVariationCause
		{
			NotEating,
			EatingWell,
			NoSleep,
			LittleSleep,
			GoodSleep,
		}

		/// <summary>
		/// Delegate types for the public notification fields below; each field is invoked only
		/// after a null check, so it can be left with no subscribers.
		/// </summary>
		public delegate void OnBuildingConstructionFinished(Building building);
		public delegate void OnBuildingConstructionStarted(Building building);
		public delegate void OnEndTurn();
		public delegate void OnEquippedToolChanged(ItemInstance item);
		public delegate void OnNewTurn();
		public delegate void OnSleepOutdoors();
		public delegate void OnTimeSpent();
		public delegate void OnVillageItemsChanged();
		public delegate void OnVillagerAssigned();
		public delegate void OnVillagerDeath();
		public delegate void OnVillagerListChanged();
		public delegate void OnVillagerSkillUp();
		public delegate void OnVillagerUnassigned();
	
		/// <summary>
		/// Number of spiral rings FindOutsidePosToAddItem walks outward from the wanted cell before
		/// it gives up and returns that cell.
		/// </summary>
		private const int MAX_ADD_ITEM_NEAR_POSITION_DISTANCE = 16;
	
		/// <summary>
		/// Set in Awake, so Instance is null until this component has awakened, and a second copy
		/// awakening later would replace it.
		/// </summary>
		private static Village instance;
	
		private List<Villager> villagers;
		/// <summary>
		/// Newcomers queued by AddVillager; ProcessNewVillagers moves them into villagers on the
		/// next Update, not at once.
		/// </summary>
		private List<Villager> newVillagersToProcess = new List<Villager>();
	
		/// <summary>
		/// Filled in InitBuildings from non-destroyed map entities, then kept current by
		/// BuildingConstructionFinished and BuildingDestroyed.
		/// </summary>
		private List<Dwelling> dwellings;
		private List<Warehouse> warehouses;
		private List<Workshop> workshops;
	
		public static Village Instance
		{
			get
			{
				return instance;
			}
		}	
		/// <summary>
		/// Level data index used instead of the global one when levelMap is already set as a new
		/// game starts.
		/// </summary>
		public int testLevelDataIndex;
	
		public GameOver gameOverPanel;
		public TabSelector tabSelector;
		public MapInteractionManager mapInteractionManager;
		public WindManager windManager;
		public StockManager stockManager;
		public UnlocksManager unlocksManager;
		public CrittersManager crittersManager;
		public ProcGenManager procGenManager;
		public StormManager stormManager;
		public TipsManager tipsManager;
		public EventReportManager eventReportManager;
	
		public LevelMap levelMap;
		public LevelMap emptyLevelMapPrefab;
	
		/// <summary>
		/// Multicast notifications; Start and InitUI subscribe audio, UI and achievement handlers
		/// to several of them.
		/// </summary>
		public OnVillagerListChanged onVillagerListChanged;
		public OnVillageItemsChanged onVillageItemsChanged;
		public OnBuildingConstructionFinished onBuildingConstructionFinished;
		public OnBuildingConstructionStarted onBuildingConstructionStarted;
		public OnVillagerAssigned onVillagerAssigned;
		public OnVillagerUnassigned onVillagerUnassigned;
		public OnVillagerSkillUp onVillagerSkillUp;
		public OnTimeSpent onTimeSpent;
		public OnEndTurn onEndTurn;
		public OnNewTurn onNewTurn;
		public OnEquippedToolChanged onEquippedToolChanged;
		public OnVillagerDeath onVillagerDeath;
		public OnVillagerDeath onSleepOutdoors;
	
		public MapEntity skeletonEntity;
		public VillagerSelector villagerSelector;
		public GameObject aliveVillagerList;
		public GameObject deadVillagerList;
		public EndTurnButton endTurnButton;
	
		public ObjectivesWindow objectivesWindow;
	
		public ObjectiveManager objectiveManager;
		public JournalManager journalManager;
	
		/// <summary>
		/// False from Awake until the end of AsyncInit, so it marks a fully initialised village.
		/// </summary>
		public bool run;
	
		public SteamStat totalSpentTimeStat;
		public SteamStat longestRunStat;
		public SteamStat totalWastedTimeStat;
	
		public Text seedInfoText;
		public GameObject toggleObjectivesWindowButton;
		public GameObject[] activeOnlyOnCampaignLevels;
		public EscMenu escMenu;
	
		public int testLevelData;
		public ScenarioVictoryPanel scenarioVictoryPanel;
		public SurvivalVictoryPanel survivalVictoryPanel;
	
		/// <summary>
		/// Reset to false for each new game; GameWon grants the AnimalCare achievement in survival
		/// mode only while it is still false.
		/// </summary>
		public bool animalsHarvested;
		
		public Village()
		{
		}
	
		void Awake()
		{
			instance = this;
			escMenu.InstantiateOptionsPanel();
			escMenu.optionsPanelInstance.ManageDefaultOptions();
			run = false;
		}
	
		void Start()
		{
			// Input stays blocked until AsyncInit ends, where it is permitted again.
			InteractionManager.Instance.SetAllInteractionsPermitted(false);
			onVillagerAssigned += AchievementManager.Instance.OnVillagerHoused;
			onVillagerAssigned += UIManager.Instance.housingPreview.UpdateContent;
			onVillagerUnassigned += UIManager.Instance.housingPreview.UpdateContent;
	
			// The handle is kept so InitLoadedGame can stop this coroutine when loading the save
			// fails; AsyncInit yields once before that call, so the field is already assigned by
			// then.
			initCoroutine = StartCoroutine(AsyncInit());
	
			onTimeSpent += AudioManager.Instance.OnTimeSpent;
			onTimeSpent += VillagerSelector.Instance.UpdateTimeBars;
			this.onEndTurn += AudioManager.Instance.StopInGameMusic;
		}
	
		private IEnumerator AsyncInit()
		{
			// Each yield return null lets a frame pass so the loading screen can draw its new
			// progress.
			LoadingManager.Instance.loadingScreen.SetProgress(0.7f);
			yield return null;
			// A save waiting in the global control means a loaded game; otherwise a map is taken
			// or generated for a new game.
			bool loadGame = GlobalControl.Instance.saveInfo != null;
			if (loadGame)
			{
				InitLoadedGame();
			}
			else
			{
				// Waited on because map generation may span several frames.
				yield return InitNewGame();
			}
			levelMap.RandomizeAnimationFrames();
			HarvestUtil.allowSoilLayerHarvest = false;
			InitUI();
			LoadingManager.Instance.loadingScreen.SetProgress(0.9f);
			yield return null;
			// The building lists are filled here; until this runs, GetDwelling,
			// FreeDwellingSlotCount and the other dwelling queries have no list to read.
			InitBuildings();
			stockManager.Init();
	
			InitVillagers();
			unlocksManager.UpdateLists(false);
	
			crittersManager.InitPotentialPositions();
			mapInteractionManager.SelectDefaultTool(false);
			AudioManager.Instance.SetSeason(levelMap.calendar.Season);
		       
			LoadingManager.Instance.loadingScreen.SetProgress(1);
			LoadingManager.Instance.loadingScreen.gameObject.SetActive(false);
			InteractionManager.Instance.SetAllInteractionsPermitted(true);
	
			// A loaded game opens with an empty journal page, while a new game lets the level
			// controller fill the first turn report through OnLevelStart before it is shown.
			if (loadGame)
			{
				villagerSelector.Init();		
				TurnReportData data = new TurnReportData();
				data.newcomers = new Villager[] { };
				data.villagerReportDatas = new VillagerReportData[] { };
				UIManager.Instance.journalWindow.SetData(data);
			}
			else
			{
				turnReportData = new TurnReportData();
				turnReportData.villagerReportDatas = new VillagerReportData[0];
				LevelController.Instance.OnLevelStart(turnReportData);
				UIManager.Instance.journalWindow.SetData(turnReportData);
			}
	
			// Every cell of the square map, size by size, gets its collider offset refreshed.
			for (int x = 0; x < levelMap.size; x++)
			{
				for (int y = 0; y < levelMap.size; y++)
				{
					MapUtility.UpdateColliderOffset(levelMap.GetCell(x, y));
				}
			}
			// Centres the camera halfway between the first and last corner cells, which is the
			// middle of the map.
			MainCamera.Instance.Center((levelMap.GetCell(0, 0).transform.position + levelMap.GetCell(levelMap.size - 1, levelMap.size - 1).transform.position) / 2f, 0);
			// A loaded game's objectives were set up, with their completion, by LoadSaveData.
			if (!loadGame)
			{
				objectiveManager.Init(LevelController.Instance.currentLevelData.objectiveList);
			}
			UIManager.Instance.foodStockPreview.UpdateContent();
	
			// Fired once here so new-turn listeners see the starting state; run then marks
			// initialisation as done.
			if (onNewTurn != null)
				onNewTurn();
			run = true;
	
			yield return null;		
		}
	
		private void InitLoadedGame()
		{
			// A loaded map starts from the empty prefab sized from the save, and the save data
			// then fills it in.
			levelMap = Instantiate(emptyLevelMapPrefab);
			levelMap.name = emptyLevelMapPrefab.name;
			levelMap.Init(GlobalControl.Instance.saveInfo.mapSize);
			if (!SaveController.LoadSaveData(this))
			{
				StopCoroutine(initCoroutine);
			}
			levelMap.UpdateSeaBlocks();
		}
	
		private IEnumerator InitNewGame()
		{
			animalsHarvested = false;
			// When a map is already present, -1 is passed first and the branch below then sets
			// testLevelDataIndex instead.
			LevelController.Instance.SetLevelData(levelMap != null ? -1 : GlobalControl.Instance.levelDataIndex);
			UIManager.Instance.SetHUDEnabled(false);
			// Preference order is a map already set on the component, then the level's predefined
			// map, then a procedurally generated one.
			if (levelMap != null)
			{
				LevelController.Instance.SetLevelData(testLevelDataIndex);
			}
			else if (LevelController.Instance.currentLevelData.predefinedMap != null)
			{
				levelMap = Instantiate(LevelController.Instance.currentLevelData.predefinedMap);
				levelMap.name = emptyLevelMapPrefab.name;
			}
			else
			{
				levelMap = procGenManager.CreateLevelMap(LevelController.Instance.currentLevelData.customSize);
				yield return procGenManager.GenerateMap(levelMap, LevelController.Instance.currentLevelData.mapGenerator); 
			}
			// Turn numbering is set after the map exists, since InitTurnNumber advances plants on
			// it.
			InitTurnNumber();
			LevelController.Instance.InitNextEventDistances();
		}
	
		private void InitTurnNumber()
		{
			// A value of -1 means not stuck. For example, with stuckOnTurn 3 and turn starting at
			// 0, plants evolve three times, and turn and firstTurnNumber both end at 3.
			// displayOffset ends at -3 and the calendar stays on that day.
			if (LevelController.Instance.currentLevelData.stuckOnTurn != -1)
			{
				for (int i = 0; i < LevelController.Instance.currentLevelData.stuckOnTurn;  i++)
				{
					levelMap.calendar.turn++;
					PlantUtil.ProcessNewTurn(levelMap, false, false, false);
				}
				levelMap.calendar.firstTurnNumber = levelMap.calendar.turn;
				levelMap.calendar.displayOffset = -levelMap.calendar.firstTurnNumber;
				levelMap.calendar.stuckOnSameDay = true;
			}
		}
	
		private void InitUI()
		{
			this.onVillagerDeath += UIManager.Instance.foodStockPreview.UpdateContent;
			this.onVillagerDeath += UIManager.Instance.housingPreview.UpdateContent;
	
			// A non-null objective list counts as having objectives; only then is the toggle
			// button shown and the window opened.
			bool objectiveListNotEmpty = LevelController.Instance.currentLevelData.objectiveList != null;
			toggleObjectivesWindowButton.SetActive(objectiveListNotEmpty);
			if (objectiveListNotEmpty)
				objectivesWindow.OpenWindow();
	
			// If the numeric form of the seed differs from the seed text, both are shown, with the
			// text in brackets after the number.
			string seed = MapGenerator.GetLongSeed(GlobalControl.Instance.seed).ToString();
			if (seed != GlobalControl.Instance.seed)
				seed += " (" + GlobalControl.Instance.seed + ")";
	
			seedInfoText.text = LocalizationManager.Instance.GetTranslation("ProcGenSeedInfo").Replace("%seed%", seed);
			TurnComponent.Instance.UpdateSeasonWheelRotation();
			TurnComponent.Instance.UpdateStormIndicators();
			TurnComponent.Instance.UpdateTurnCountText(0);
	
			// These objects are shown only on campaign levels.
			foreach (GameObject go in activeOnlyOnCampaignLevels)
				go.SetActive(LevelController.Instance.IsCurrentLevelCampaign());
	
			objectiveManager.UpdateUI();
	
			// Scenarios may lock the agriculture and build tabs by making their buttons
			// non-interactable.
			if (LevelController.Instance.GameMode == GameConstants.GameMode.Scenario && LevelController.Instance.CurrentScenario.disableAgriTab)
				UIManager.Instance.agriTabButton.interactable = false;
			if (LevelController.Instance.GameMode == GameConstants.GameMode.Scenario && LevelController.Instance.CurrentScenario.disableBuildtab)
				UIManager.Instance.buildTabButton.interactable = false;
		}
	
		private void InitBuildings()
		{
			// Destroyed entities are filtered out of the three lists; the loop below passes false
			// for that argument and applies no destroyed filter.
			dwellings = Utility.FilterNonDestroyedMapEntities(levelMap.ListMapEntitiesWithComponent<Dwelling>(true));
			warehouses = Utility.FilterNonDestroyedMapEntities(levelMap.ListMapEntitiesWithComponent<Warehouse>(true));
			workshops = Utility.FilterNonDestroyedMapEntities(levelMap.ListMapEntitiesWithComponent<Workshop>(true));
	
			Building[] buildings = levelMap.ListMapEntitiesWithComponent<Building>(false);
			foreach (Building building in buildings)
			{
				if (building.IsBeingBuilt())
				{
					UIOnMapManager.Instance.CreateBuildingSiteUIOnMap(building);
				}
				UIOnMapManager.Instance.CreateDamagedBuildingUIOnMap(building);
				// Damage UI is created for each listed building but shown only when its structure
				// is below the maximum.
				building.damagedUIOnMap.gameObject.SetActive(building.CurrentStructure < building.maxStructure);
	
				building.UpdateDamagedElements();
			}
		}
	
		private void InitVillagers()
		{
			// The list is rebuilt from the children of aliveVillagerList, so whatever SetVillagers
			// parented there beforehand is what the village starts with.
			Villager[] newVillagers = aliveVillagerList.GetComponentsInChildren<Villager>();
			villagers = new List<Villager>();
			foreach (Villager newVillager in newVillagers)
			{
				villagers.Add(newVillager);
			}
	
			// Listeners are told only when at least one villager exists.
			if (newVillagers.Length > 0)
			{
				if (onVillagerListChanged != null)
					onVillagerListChanged();
			}
		}
		  
		/// <summary>
		/// First of the turn steps; each block has its own try/catch, so a failing step logs its
		/// stack trace and the later steps still run.
		/// </summary>
		public void EndTurn()
		{
			try
			{
				// Hours left unspent when the turn ends go into the wasted-time stat; e.g. two
				// villagers with 3 and 0 hours add 3.
				int wastedTime = 0;
				foreach (Villager villager in villagers)
					wastedTime += villager.actionTime;        
				if (wastedTime > 0)
					AchievementManager.Instance.IncrementStat(totalWastedTimeStat, wastedTime);
			}
			catch (Exception e)
			{
				Debug.LogError("Error in EndTurn, wasted time calculation " + e.StackTrace);
			}
	
			try
			{
				// A fresh report for the coming turn. PerformNextTurn, CheckForDeaths,
				// SetStormReportData and FinishNewTurnProcess all write to this same object, so
				// EndTurn must run before them.
				turnReportData = new TurnReportData();
				turnReportData.turn = levelMap.calendar.DisplayTurn;
			}
			catch (Exception e)
			{
				Debug.LogError("Error in EndTurn, init turn report data " + e.StackTrace);
			}
	
			try
			{
				if (onEndTurn != null)
					onEndTurn();
				UIManager.Instance.harvestTooltip.gameObject.SetActive(false);
			}
			catch (Exception e)
			{
				Debug.LogError("Error in EndTurn, onEndTurn call " + e.StackTrace);
			}
	
			try
			{
				AudioManager.Instance.SetDay(false);
			}
			catch (Exception e)
			{
				Debug.LogError("Error in EndTurn, AudioManager.SetDay " + e.StackTrace);
			}
	
			try
			{
				// The animation receives these new lists and the storm; PerformNextTurn later
				// reads the storm and the list counts for the event report, so they are state
				// shared across the turn steps.
				damagedBuildingIcons = new List<Sprite>();
				destroyedBuildingPrefabs = new List<Building>();
				lastNightStorm = LevelController.Instance.GetStorm();
				// The last argument is true only for a scenario whose deadline arrives next turn
				// and whose type is do-before-deadline.
				TurnComponent.Instance.StartAnimation(lastNightStorm, damagedBuildingIcons, destroyedBuildingPrefabs, 
					IsDeadlineReachedNextTurn() && LevelController.Instance.CurrentScenario.IsOfTypeDoBeforeDeadline());
			}
			catch (Exception e)
			{
				Debug.LogError("Error in EndTurn, Start Animation " + e.StackTrace);
			}
		}
	
		private AbstractStorm lastNightStorm;
		private List<Sprite> damagedBuildingIcons;
		private List<Building> destroyedBuildingPrefabs;
	
		/// <summary>
		/// Resolves the night after EndTurn. If the scenario deadline is reached and the scenario
		/// is not do-before-deadline, surviving counts as winning: GameWon runs and the turn event
		/// is skipped. Otherwise the village goes through food, rest, modifiers, deaths, and plant
		/// and animal evolution.
		/// </summary>
		public void PerformNextTurn()
		{
			bool showJournal = true;        
	
			MainCamera.Instance.StartDay();
			AudioManager.Instance.SetDay(true);
	
			if (IsDeadlineReachedNextTurn() && !LevelController.Instance.CurrentScenario.IsOfTypeDoBeforeDeadline())
			{
				showJournal = false;
				GameWon();
			}
			else
			{        
				try
				{
					// Report entries are created in the order of villagers, so entry i matches
					// villagers[i]; CheckForDeaths relies on this, and dead villagers leave the
					// list only after that check.
					turnReportData.villagerReportDatas = new VillagerReportData[Villagers.Count];
					for (int i = 0; i < Villagers.Count; i++)
					{
						turnReportData.villagerReportDatas[i] = new VillagerReportData();
						turnReportData.villagerReportDatas[i].villager = villagers[i];
						turnReportData.villagerReportDatas[i].healthVariationAmounts = new List<int>();
						turnReportData.villagerReportDatas[i].healthVariationCauses = new List<HealthVariationCause>();
					}
				}
				catch (Exception e)
				{
					Debug.LogError("Error in PerformNextTurn, villager report datas initialization " + e.StackTrace);
				}
	
				try
				{
					// The turn counter moves before the season is read, so audio gets the new
					// turn's season.
					levelMap.calendar.turn++;
					AudioManager.Instance.SetSeason(levelMap.calendar.Season);
				}
				catch (Exception e)
				{
					Debug.LogError("Error in PerformNextTurn, AudioManager.SetSeason " + e.StackTrace);
				}
	
				try
				{
					// Run length counts turns since firstTurnNumber, so turns advanced by
					// InitTurnNumber do not count.
					AchievementManager.Instance.SetStatValueIfHigher(longestRunStat, levelMap.calendar.turn - levelMap.calendar.firstTurnNumber);
				}
				catch (Exception e)
				{
					Debug.LogError("Error in PerformNextTurn, Longest Run Achievement " + e.StackTrace);
				}
	
				try
				{
					lastNightDeaths = new List<Villager>();
				}
				catch (Exception e)
				{
					Debug.LogError("Error in PerformNextTurn, init last night deaths " + e.StackTrace);
				}
	
				try
				{
					// Old modifiers are cleared before eating and resting add new ones, which
					// ApplyModifiers then applies with the turn report passed in.
					foreach (Villager v in villagers)
						v.modifiers.Clear();
				}
				catch (Exception e)
				{
					Debug.LogError("Error in PerformNextTurn, reset villager modifiers " + e.StackTrace);
				}
	
				try
				{
					EatAndRestUtil.ConsumeFood(this);
				}
				catch (Exception e)
				{
					Debug.LogError("Error in PerformNextTurn, consume food " + e.StackTrace);
				}
	
				try
				{
					EatAndRestUtil.Rest(this);
				}
				catch (Exception e)
				{
					Debug.LogError("Error in PerformNextTurn, villagers rest " + e.StackTrace);
				}
	
				try
				{
					EatAndRestUtil.ApplyModifiers(villagers, turnReportData);
				}
				catch (Exception e)
				{
					Debug.LogError("Error in PerformNextTurn, apply modifiers " + e.StackTrace);
				}
	
				try
				{
					// In god mode nobody dies, whatever their health.
					if (!GlobalControl.Instance.godMode)
					{
						CheckForDeaths(lastNightDeaths);
					}
				}
				catch (Exception e)
				{
					Debug.LogError("Error in PerformNextTurn, check for deaths " + e.StackTrace);
				}
	
				try
				{
					// Deaths are handled one by one after the check, so the villagers list is not
					// changed while CheckForDeaths walks it.
					foreach (Villager villager in lastNightDeaths)
					{
						HandleVillagerDeath(villager);
					}
	
					if (lastNightDeaths.Count > 0)
					{
						VillagerSelector.Instance.OnVillagersChanged();
						eventReportManager.DeadVillagers(lastNightDeaths);
					}
				}
				catch (Exception e)
				{
					Debug.LogError("Error in PerformNextTurn, handle deaths " + e.StackTrace);
				}
	
				try
				{
					// The stuck-on-same-day flag set by InitTurnNumber is passed on to plant
					// evolution.
					PlantUtil.ProcessNewTurn(levelMap, levelMap.calendar.stuckOnSameDay, false, true);
				}
				catch (Exception e)
				{
					Debug.LogError("Error in PerformNextTurn, plant evolution " + e.StackTrace);
				}
	
				try
				{
					AnimalUtil.ProcessNewTurn(levelMap, levelMap.calendar.turn);
				}
				catch (Exception e)
				{
					Debug.LogError("Error in PerformNextTurn, animal evolution " + e.StackTrace);
				}
	
				try
				{
					TurnComponent.Instance.UpdateStormIndicators();
					// The storm and both lists come from EndTurn; the storm report receives the
					// count of damaged building icons.
					if (lastNightStorm != null)
						eventReportManager.Storm(lastNightStorm, damagedBuildingIcons.Count);
					if (destroyedBuildingPrefabs.Count > 0)
						eventReportManager.DestroyedBuildings(destroyedBuildingPrefabs.ConvertAll(b => b.icon));
				}
				catch (Exception e)
				{
					Debug.LogError("Error in PerformNextTurn, udpate storm indicator " + e.StackTrace);
				}
	
				try
				{
					foreach (Villager villager in villagers)
					{
						// Any villager with exactly 16 hours at this point unlocks the
						// Start16Hours achievement.
						if (villager.actionTime == 16)
						{
							AchievementManager.Instance.UnlockAchievement(AchievementManager.AchievementId.Start16Hours);
						}
					}
				}
				catch (Exception e)
				{
					Debug.LogError("Error in PerformNextTurn, achievement start with 16 hours " + e.StackTrace);
				}
			}
	
			try
			{
				if (showJournal)
				{
					// The level controller's turn event returns how many newcomers are arriving;
					// FinishNewTurnProcess counts them before declaring defeat.
					incomingNewcomersCount = LevelController.Instance.PerformNewTurnEvent(turnReportData);
	
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Error in PerformNextTurn, LevelController::PerformNewTurnEvent " + e.StackTrace);
			}
	
			try
			{
				if (onNewTurn != null)
					onNewTurn();
			}
			catch (Exception e)
			{
				Debug.LogError("Error in PerformNextTurn, onNewTurn " + e.StackTrace);
			}
		}
	
		/// <summary>
		/// Final turn step after PerformNextTurn; it re-enables UI input and refreshes what the
		/// night changed.
		/// </summary>
		public void FinishNewTurnProcess()
		{
			
			InteractionManager.Instance.SetUIInteractionPermitted(true);
	
			try
			{
				if (selectedTabItemToReopen != null)
				{
					tabSelector.SelectedTabItem = selectedTabItemToReopen;
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Error in FinishNewTurnProcess, reopen tab item " + e.StackTrace);
			}
	
			try
			{
				// Defeat needs both no living villagers and no incoming newcomers; e.g. 0 living
				// and 2 arriving lets the game go on.
				if (villagers.Count + incomingNewcomersCount == 0)
				{
					GameLost(GameOver.GameOverCause.AllVillagersDead);
				}
				else if (villagerSelector.SelectedVillager.currentHealth <= 0)
				{
					if (villagers.Count > 0)
						villagerSelector.SetSelectedVillager(villagers[0]);
				}
				else
				{
					villagerSelector.UpdateSelectedVillagerComponent();
				}	
			}
			catch (Exception e)
			{
				Debug.LogError("Error in FinishNewTurnProcess, update selected villager component " + e.StackTrace);
			}
	
			try
			{
				endTurnButton.MouseOverEnabled = true;
				// The tip is added last, so the journal receives the complete report.
				turnReportData.tip = tipsManager.SelectTip();
				journalManager.SetTurnReportData(turnReportData);
			}
			catch (Exception e)
			{
				Debug.LogError("Error in FinishNewTurnProcess, journal update " + e.StackTrace);
			}
	
			try
			{
				tabSelector.UpdateDisplayedContent();
			}
			catch (Exception e)
			{
				Debug.LogError("Error in FinishNewTurnProcess, update tab selector " + e.StackTrace);
			}
	
			try
			{
				VillagerSelector.Instance.UpdateTimeBars();
			}
			catch (Exception e)
			{
				Debug.LogError("Error in FinishNewTurnProcess, update time bars " + e.StackTrace);
			}
		}
	
		/// <summary>
		/// Adds each villager at zero or lower health to the list once and marks the matching
		/// report entry dead; the shared index is valid because villagerReportDatas was built from
		/// villagers in the same order.
		/// </summary>
		private void CheckForDeaths(List<Villager> deadVillagers)
		{
			for (int i = 0; i < villagers.Count; ++i)
			{
				if (villagers[i].currentHealth <= 0 && !deadVillagers.Contains(villagers[i]))
				{
					deadVillagers.Add(villagers[i]);
					turnReportData.villagerReportDatas[i].dead = true;
				}
			}
		}
	
		List<Villager> lastNightDeaths;
		private TabItem selectedTabItemToReopen;
	
		/// <summary>
		/// Takes a dead villager out of play. It leaves the villager list, its equipped tool is
		/// dropped near the map centre, and its dwelling slot is freed. It is then moved under
		/// deadVillagerList, which is where DeadVillagers reads from.
		/// </summary>
		private void HandleVillagerDeath(Villager villager)
		{
			villagers.Remove(villager);
	
			if (villager.EquippedTool != null)
			{
				// The drop search starts at the map centre, e.g. (16,16) on a size 32 map; integer
				// division rounds down for odd sizes.
				AddItemNearPosition(villager.EquippedTool as ItemOnMap, new Vector2I(levelMap.size / 2, levelMap.size / 2));
			}
	
			Dwelling dwelling = GetDwelling(villager);
			if (dwelling != null)
			{
				for (int i = 0; i < dwelling.villagers.Length; i++)
				{
					if (dwelling.villagers[i] == villager)
					{
						// Slots are set to null, not removed, so the dwelling keeps its capacity
						// and FreeDwellingSlotCount sees a free place.
						dwelling.villagers[i] = null;
					}
				}
			}
	
			villager.transform.SetParent(deadVillagerList.transform, false);
			if (onVillagerDeath != null)
				onVillagerDeath();
			RuntimeManager.PlayOneShot(AudioManager.Instance.villagerDeadSound);
		}
	
		/// <summary>
		/// Limits a change so that health plus change stays within 0 to 1; e.g. health 0.9 and
		/// change 0.3 give 0.1, and health 0.2 and change -0.5 give -0.2.
		/// </summary>
		float ValidateHealthVariationAmount(float villagerHealth, float variation)
		{
			return Mathf.Min(1f - villagerHealth, Mathf.Max(-villagerHealth, variation));
		}
	
		/// <summary>
		/// Clamps health to the 0 to 1 range.
		/// </summary>
		float ValidateHealth(float health)
		{
			return Mathf.Min(1f, Mathf.Max(0, health));
		}

		public List<Villager> Villagers { get { return villagers; } }
	
		private bool displayObjectives;
		private Coroutine initCoroutine;
	
		private TurnReportData turnReportData;
		private int incomingNewcomersCount;
	
		/// <summary>
		/// Newcomers are handled here, one frame after AddVillager queues them. Unlocks are then
		/// rechecked and the open tab is refreshed. A dead selection is replaced by the first
		/// villager.
		/// </summary>
		private void Update()
		{        
			if (newVillagersToProcess.Count > 0)
			{
				ProcessNewVillagers();
				CheckForNewUnlocks();
				if (tabSelector.SelectedTabItem != null)
				{
					tabSelector.SelectedTabItem.content.UpdateContent();
				}
				if (villagerSelector.SelectedVillager.currentHealth <= 0)
				{
					villagerSelector.SetSelectedVillager(villagers[0]);
				}
			}
		}
	
		private void ProcessNewVillagers()
		{
			List<Villager> newVillagers = new List<Villager>();
			foreach (Villager newVillager in newVillagersToProcess)
			{
				newVillager.transform.SetParent(aliveVillagerList.transform, false);
				villagers.Add(newVillager);
				newVillagers.Add(newVillager);
				newVillager.modifiers.Clear();
			}
			
			// With startWithHours at -1, newcomers rest at once. Rest runs for the whole village,
			// but modifiers are applied only to the queued newcomers, with no report. The queue is
			// cleared only afterwards because it is the list passed in.
			if (LevelController.Instance.currentLevelData.startWithHours == -1)
			{
				EatAndRestUtil.Rest(this);
				EatAndRestUtil.ApplyModifiers(newVillagersToProcess, null);
			}
			newVillagersToProcess.Clear();
			// The selector is initialised the first time villagers arrive, if it was not
			// initialised before.
			if (!villagerSelector.initialized)
			{
				villagerSelector.Init();
			}
	
			if (onVillagerListChanged != null)
				onVillagerListChanged();
			VillagerSelector.Instance.OnVillagersChanged();
		}
	
		/// <summary>
		/// Replaces the villagers parented under aliveVillagerList; the villagers list itself is
		/// rebuilt from these children only by InitVillagers.
		/// </summary>
		public void SetVillagers(Villager[] newVillagers)
		{
			Utility.RemoveAllChildren(aliveVillagerList);
			foreach (Villager newVillager in newVillagers)
			{
				newVillager.transform.SetParent(aliveVillagerList.transform);
			}
			if (onVillagerListChanged != null)
				onVillagerListChanged();
		}
	
		public void SetDeadVillagers(Villager[] deadVillagers)
		{
			Utility.RemoveAllChildren(deadVillagerList);
			foreach (Villager newVillager in deadVillagers)
			{
				newVillager.transform.SetParent(deadVillagerList.transform);
			}
		}
	
		/// <summary>
		/// Collects item instances under the map's entity parent that are not in use; with
		/// includeWarehouse false, stored items are left out as well.
		/// </summary>
		public List<ItemInstance> GetItemInstances(bool includeWarehouse = true)
		{
			ItemInstance[] itemInstances = levelMap.GetEntitiesParent().GetComponentsInChildren<ItemInstance>();
			List<ItemInstance> filteredItemInstances = new List<ItemInstance>();
			foreach (ItemInstance itemInstance in itemInstances)
			{
				if (!itemInstance.currentlyInUse)
				{
					if (includeWarehouse || !itemInstance.inWarehouse)
						filteredItemInstances.Add(itemInstance);
				}
			}
			return filteredItemInstances;
		}
	
		public int GetAvailableFoodQuantity()
		{
			List<AvailableItemInfo> itemInfos;
			return GetAvailableFoodQuantity(out itemInfos);
		}
	
		/// <summary>
		/// Food items are picked from all free items, warehouse included, and their quantities
		/// summed; itemInfos returns the matching entries.
		/// </summary>
		public int GetAvailableFoodQuantity(out List<AvailableItemInfo> itemInfos)
		{
			itemInfos = RecipeUtility.FilterItems<Food>(GetItemInstances());
			return RecipeUtility.SumUpQuantities(itemInfos);
		}
	
		public int GetTotalAvailableActionTime()
		{
			int totalTime = 0;
			foreach (Villager villager in Villagers)
			{
				totalTime += villager.actionTime;
			}
			return totalTime;
		}
	
		/// <summary>
		/// Linear search over every dwelling slot, returning null when the villager lives nowhere;
		/// HomelessVillagers uses that null to find the homeless.
		/// </summary>
		public Dwelling GetDwelling(Villager villager)
		{
			foreach (Dwelling dwelling in dwellings)
			{
				foreach (Villager v in dwelling.villagers)
				{
					if (v == villager)
						return dwelling;
				}
			}
			return null;
		}
	
		/// <summary>
		/// Registers a finished building in each list whose component it carries, so one building
		/// can join several lists. A new dwelling gets hidden map UI. A new warehouse pulls nearby
		/// loose items through ManageWarehouseFinished.
		/// </summary>
		public void BuildingConstructionFinished(Building building)
		{
			AchievementManager.Instance.OnBuildingConstructionFinished(building);
	
			Dwelling dwelling = building.GetComponent<Dwelling>();
			if (dwelling != null)
			{
				dwellings.Add(dwelling);
				UIOnMapManager.Instance.CreateDwellingUIOnMap(dwelling);
				dwelling.dwellingUIOnMap.gameObject.SetActive(false);
			}
	
			Warehouse warehouse = building.GetComponent<Warehouse>();
			if (warehouse != null)
			{
				warehouses.Add(warehouse);
				ManageWarehouseFinished(warehouse);
			}
	
			Workshop workshop = building.GetComponent<Workshop>();
			if (workshop != null)
			{
				workshops.Add(workshop);
			}
	
			CheckForNewUnlocks();
			Utility.InitChangingWithTimes(building, levelMap.calendar.turn);
			if (onBuildingConstructionFinished != null)
				onBuildingConstructionFinished(building);
		}
	
		public void VillagerAssigned()
		{
			if (onVillagerAssigned != null)
				onVillagerAssigned();
		}
	
		public void VillagerUnassigned()
		{
			if (onVillagerUnassigned != null)
				onVillagerUnassigned();
		}
	
	
		/// <summary>
		/// Cleans up a destroyed building by destroying its map UI. A warehouse's stored items are
		/// also marked as outside and scattered around its position 0.2 seconds apart.
		/// </summary>
		public void BuildingDestroyed(Building building)
		{
			if (building.damagedUIOnMap != null)
				Destroy(building.damagedUIOnMap.gameObject);
			if (building.siteUIOnMap != null)
				Destroy(building.siteUIOnMap.gameObject);
	
			Dwelling dwelling = building.GetComponent<Dwelling>();
			if (dwelling != null)
			{
				dwellings.Remove(dwelling);
				if (dwelling.dwellingUIOnMap != null)
					Destroy(dwelling.dwellingUIOnMap.gameObject);
			}
		 
			Warehouse warehouse = building.GetComponent<Warehouse>();
			if (warehouse != null)
			{
				warehouses.Remove(warehouse);
				List<ItemOnMap> storedItemsOnMaps = new List<ItemOnMap>();
				foreach (StorageSlot storageSlot in warehouse.storageSlots)
				{
					if (storageSlot.itemOnMap != null)
					{
						storedItemsOnMaps.Add(storageSlot.itemOnMap);
						storageSlot.itemOnMap.inWarehouse = false;
					}
				}
				AddItemsNearPosition(storedItemsOnMaps, building.positionOnMap, 0.2f);
			}
	
			Workshop workshop = building.GetComponent<Workshop>();
			if (workshops != null)
			{
				workshops.Remove(workshop);
			}
		}
	
		public List<Dwelling> Dwellings { get { return dwellings; } }
		public List<Warehouse> Warehouses { get { return warehouses; } }
	
		/// <summary>
		/// Only queues the villager; Update adds it to the village on the next frame.
		/// </summary>
		public void AddVillager(Villager villager)
		{
			newVillagersToProcess.Add(villager);
		}
	
	
		/// <summary>
		/// Shows the game-over panel and re-enables UI input; scenario levels with an index below 3
		/// also grant DieTutorial.
		/// </summary>
		public void GameLost(GameOver.GameOverCause gameOverCause, Objective objective = null)
		{
			AudioManager.Instance.StopInGameMusic();
			gameOverPanel.SetData(gameOverCause, objective);
			gameOverPanel.GetComponent<FadingUI>().FadeIn();
			InteractionManager.Instance.SetUIInteractionPermitted(true);
			if (LevelController.Instance.GameMode == GameConstants.GameMode.Scenario && LevelController.Instance.currentLevelDataIndex < 3)
				AchievementManager.Instance.UnlockAchievement(AchievementManager.AchievementId.DieTutorial);
		}
	
		/// <summary>
		/// Charges a villager for a task and trains the required skill; god mode skips the time
		/// cost and the stat but still gives skill progress.
		/// </summary>
		public void SpendTime(Villager villager, int time, SkillRequirement skillReq)
		{
			if (!GlobalControl.Instance.godMode)
			{
				villager.actionTime -= time;
				AchievementManager.Instance.IncrementStat(totalSpentTimeStat, time);
			}
			if (skillReq != null && skillReq.skill != null)
			{
				KnownSkill knownSkill = Utility.GetKnownSkill(villager, skillReq.skill);
				if (knownSkill == null)
				{
					knownSkill = new KnownSkill();
					knownSkill.skill = skillReq.skill;
					knownSkill.progress = 0f;
					// A newly learned skill is appended by growing the array by one and filling
					// its last slot.
					villager.knownSkills = Utility.ChangeArraySize(villager.knownSkills, villager.knownSkills.Length + 1, (KnownSkill)null);
					villager.knownSkills[villager.knownSkills.Length - 1] = knownSkill;
				}
	
				// Whole-number levels before and after, with progress clamped to 0 through
				// maxLevel; e.g. 1.9 plus 0.25 gives 2.15, level 1 to 2, which counts as a skill
				// up.
				int oldProgress = (int)knownSkill.progress;
				knownSkill.progress = Mathf.Max(0f, Mathf.Min((float)GameConstants.Instance.maxLevel, knownSkill.progress + GetSkillAugmentation(time, knownSkill, villager, skillReq)));
				int newProgress = (int)knownSkill.progress;
	
				if (newProgress > oldProgress)
					VillagerSkillUp(villager, knownSkill);
			}
	
			if (onTimeSpent != null)
				onTimeSpent();
	
			// Checked after every call, whether or not a skill was trained.
			if (IsSkillMaster(villager))
				AchievementManager.Instance.UnlockAchievement(AchievementManager.AchievementId.SkillMaster);
		}
	
		/// <summary>
		/// Start from the task hours. Double them for the skill's double-XP trait or for
		/// Autodidact; otherwise multiply by 1.5 if any villager is a Teacher. Divide by the hours
		/// per level, then by the level above the task minimum plus one. E.g. 4 hours, 8 per level,
		/// level 2, minimum 1 gives 4 / 8 / 2 = 0.25.
		/// </summary>
		private float GetSkillAugmentation(float taskTime, KnownSkill knownSkill, Villager villager, SkillRequirement skillReq)
		{
			if (villager.HasTrait(knownSkill.skill.doubleXPTrait) || villager.HasTrait(Villager.Trait.Autodidact))
				taskTime *= 2f;
			else if (Utility.HasTrait(villagers, Villager.Trait.Teacher))
				taskTime *= 1.5f;
	
			return taskTime / knownSkill.skill.reqHoursToLevelUp / (Mathf.FloorToInt(knownSkill.progress) - skillReq.minLevel + 1);
		}
	
		private void VillagerSkillUp(Villager villager, KnownSkill knownSkill)
		{
			CheckForNewUnlocks();
			eventReportManager.SkillUp(villager, knownSkill);
			if (onVillagerSkillUp != null)
				onVillagerSkillUp();
		}
	
		public bool HasWorkshop(Workshop requiredWorkshopPrefab)
		{
			return FindWorkshop(requiredWorkshopPrefab) != null;
		}
	
		/// <summary>
		/// Matches by the Building prefab reference, so any built workshop from the same prefab
		/// counts; the first in list order is returned, or null.
		/// </summary>
		public Workshop FindWorkshop(Workshop requiredWorkshopPrefab)
		{
			Building prefabComponent = requiredWorkshopPrefab.GetComponent<Building>();
			foreach (Workshop workshop in workshops)
			{
				if (workshop.GetComponent<Building>().prefab == prefabComponent)
				{
					return workshop;
				}
			}
			return null;
		}
	
		/// <summary>
		/// UpdateLists fills the two lists with what just became available, and each non-empty list
		/// becomes an event report.
		/// </summary>
		public void CheckForNewUnlocks()
		{
			List<CraftRecipe> newUnlockedRecipes = new List<CraftRecipe>();
			List<Building> newUnlockedBuildings = new List<Building>();
			unlocksManager.UpdateLists(true, newUnlockedRecipes, newUnlockedBuildings);
			if (newUnlockedRecipes.Count > 0)
				eventReportManager.NewCraftRecipes(newUnlockedRecipes);
			if (newUnlockedBuildings.Count > 0)
				eventReportManager.NewBuildings(newUnlockedBuildings);
		}
	
		/// <summary>
		/// Returns false and opens a confirm dialog, whose action is the end-turn button's EndTurn,
		/// in two cases. The first is when homeless villagers could move into free dwellings. The
		/// second is when any hours are left. The housing check comes first, so only one dialog
		/// opens.
		/// </summary>
		public bool CanEndTurn()
		{
			if (HomelessVillagers.Count > 0 && FreeDwellingSlotCount > 0)
			{
				DialogManager.Instance.confirmDialog.Open("HomelessAndFreeDwellingMessage", endTurnButton.EndTurn);
				return false;
			}
			if (GetTotalAvailableActionTime() > 0)
			{
				DialogManager.Instance.confirmDialog.Open("UsableTimeWarningMessage", endTurnButton.EndTurn);
				return false;
			}
			return true;
		}
	
		public List<Villager> HomelessVillagers
		{
			get
			{
				List<Villager> homelessVillagers = new List<Villager>();
				foreach (Villager v in Villagers)
				{
					if (GetDwelling(v) == null)
						homelessVillagers.Add(v);
				}
				return homelessVillagers;
			}
		}
	
		/// <summary>
		/// Empty slots in finished dwellings; dwellings still being built are skipped.
		/// </summary>
		public int FreeDwellingSlotCount
		{
			get
			{
				int freeSlotCount = 0;
				foreach (Dwelling dwelling in dwellings)
				{
					if (!dwelling.GetComponent<Building>().IsBeingBuilt())
					{
						foreach (Villager v in dwelling.villagers)
						{
							if (v == null)
								freeSlotCount++;
						}
					}
				}
				return freeSlotCount;
			}
		}
	
		/// <summary>
		/// Read from the children of deadVillagerList, where HandleVillagerDeath and
		/// SetDeadVillagers place them.
		/// </summary>
		public Villager[] DeadVillagers
		{
			get
			{
				return deadVillagerList.GetComponentsInChildren<Villager>();
			}
		}
	
		/// <summary>
		/// Hours produced this turn by all villagers; GetDayTimeProgress divides the remaining
		/// hours by it.
		/// </summary>
		public int GetTotalTurnProducedTime()
		{
			int totalTime = 0;
			foreach (Villager villager in villagers)
				totalTime += villager.turnProducedTime;
			return totalTime;
		}
	
		public int GetTotalRemainingActionTime()
		{
			int totalTime = 0;
			foreach (Villager villager in villagers)
				totalTime += villager.actionTime;
			return totalTime;
		}
	
		public float GetDayTimeProgress()
		{
			// The fraction of the day's produced hours already used; 0 when no villager produced
			// time this turn.
			int totalTurnProducedTime = GetTotalTurnProducedTime();
			// E.g. 32 hours produced and 8 left give 1 - 8/32 = 0.75.
			return totalTurnProducedTime == 0 ? 0f : 1f - (float)GetTotalRemainingActionTime() / totalTurnProducedTime;
		}
	
		/// <summary>
		/// Highest progress any villager has in the skill, or 0 with no villagers.
		/// </summary>
		public float GetMaxSkillLevel(Skill skill)
		{
			float maxLevel = 0;
			foreach (Villager villager in villagers)
				maxLevel = Mathf.Max(maxLevel, Utility.GetProgress(villager, skill));
			return maxLevel;
		}
	
		public int GetSkilledVillagerCount(Skill skill, int minLevel)
		{
			int count = 0;
			// A null list, before InitVillagers, gives a count of zero.
			if (villagers != null)
			{
				{
					foreach (Villager villager in villagers)
					{
						if (Utility.GetProgress(villager, skill) >= minLevel)
						{
							++count;
						}
					}
				}
			}
			return count;
		}
	
		public void EquippedToolChanged(ItemInstance item)
		{
			if (onEquippedToolChanged != null)
				onEquippedToolChanged(item);
		}
	
		/// <summary>
		/// Counts occupied slots in dwellings of at least the given comfort; unlike
		/// FreeDwellingSlotCount, dwellings under construction are not skipped.
		/// </summary>
		public int GetHousedVillagerCount(int minComfort = 0)
		{
			int housedVillagers = 0;
			foreach (Dwelling dwelling in dwellings)
			{
				if (dwelling.comfort >= minComfort)
				{
					foreach (Villager villager in dwelling.villagers)
					{
						if (villager != null)
							housedVillagers++;
					}
				}
			}
			return housedVillagers;
		}
	
		public void CopySeedToClipboard()
		{
			Utility.CopyToClipboard(MapGenerator.GetLongSeed(GlobalControl.Instance.seed).ToString());
		}
	
		/// <summary>
		/// Writes into the report that EndTurn created for the current turn.
		/// </summary>
		public void SetStormReportData(StormReportData stormReportData)
		{
			turnReportData.stormReportData = stormReportData;
		}
	
		/// <summary>
		/// Returns the wanted cell if it is valid and not excluded. Otherwise it walks an outward
		/// square spiral starting south-east: ring i makes two legs of i steps, turning by
		/// NinetyDegreeRotation after each leg. Over 16 rings that checks 2×(1+…+16) = 272 cells;
		/// if none fits, the original position comes back.
		/// </summary>
		public Vector2I FindOutsidePosToAddItem(ItemOnMap itemOnMap, Vector2I position, List<Vector2I> positionsToExclude = null)
		{
	        if (positionsToExclude == null || !positionsToExclude.Contains(position))
	        {
	            if (IsPositionValid(itemOnMap, position))
	                return position;
	        }
	
			Vector2I initialPos = position;
			Vector2I dir = LevelMap.DirectionToVector(LevelMap.Direction.SE);
			for (int i = 1; i <= Village.MAX_ADD_ITEM_NEAR_POSITION_DISTANCE; i++)
			{
				for (int j = 0; j < 2; j++)
				{
					for (int k = 0; k < i; k++)
					{						
						position += dir;
						if (positionsToExclude == null || !positionsToExclude.Contains(position))
						{
                            if (IsPositionValid(itemOnMap, position))
                                return position;
						}
					}
					dir = LevelMap.NinetyDegreeRotation(dir);
				}
			}
			return initialPos;
		}
	
		/// <summary>
		/// Places items one after another, adding each chosen destination to the exclusions so
		/// later items pick other cells. With delay 0.2, items start 0, 0.2 and 0.4 seconds apart.
		/// The returned list also holds the extra exclusions passed in.
		/// </summary>
		public List<Vector2I> AddItemsNearPosition(IList<ItemOnMap> items, Vector2I productionPosition, float delayBetweenEachItem = 0,
			bool addItemsToMap = true, IList<Vector2I> additionalPositionsToExclude = null)
		{
			List<Vector2I> adjustedPositions = new List<Vector2I>();
			if (additionalPositionsToExclude != null)
				adjustedPositions.AddRange(additionalPositionsToExclude);
			for (int i = 0; i < items.Count; i++)
			{
				adjustedPositions.Add(AddItemNearPosition(items[i], productionPosition, delayBetweenEachItem * i, adjustedPositions, addItemsToMap));
			}
			return adjustedPositions;
		}
	
		/// <summary>
		/// Routes one item to a stock slot when the stock manager has one for it. Failing that, it
		/// merges into a matching item elsewhere on the map, or else goes to a free outside cell.
		/// When addItemToMap is set, the item is first put at the production position, then a
		/// FlyingItem carries it; the return value is its destination.
		/// </summary>
		public Vector2I AddItemNearPosition(ItemOnMap itemOnMap, Vector2I productionPosition, float delay = 0, List<Vector2I> positionsToExclude = null, bool addItemToMap = true)
		{	
			Vector2I adjustedPosition;
			StockManager.SlotInfo slotInfo = stockManager.GetSlotInfo(itemOnMap);
			if (slotInfo != null)
			{
				adjustedPosition = stockManager.GetDestPos(slotInfo);
				if (addItemToMap)
					AddItemAtPosition(itemOnMap, productionPosition);
				new FlyingItem(itemOnMap, adjustedPosition, stockManager, slotInfo, delay);
			}
			else
			{
				ItemOnMap fusionItemOnMap = FindSimilarItem(itemOnMap);
				// An item that finds itself is not merged and falls through to the outside search.
				if (fusionItemOnMap != null && fusionItemOnMap != itemOnMap)
				{
					adjustedPosition = fusionItemOnMap.GetComponent<MapEntity>().positionOnMap;
					if (addItemToMap)
						AddItemAtPosition(itemOnMap, productionPosition);
					new FlyingItem(itemOnMap, fusionItemOnMap, adjustedPosition, true, delay);
				}
				else
				{
					adjustedPosition = FindOutsidePosToAddItem(itemOnMap, productionPosition, positionsToExclude);
					if (addItemToMap)
						AddItemAtPosition(itemOnMap, productionPosition);
					new FlyingItem(itemOnMap, adjustedPosition, delay);
				}
			}
			return adjustedPosition;
		}
	
		/// <summary>
		/// A cell is usable when it is on the map, dry, holds no item, and no building physically
		/// occupies its centre.
		/// </summary>
		private bool IsPositionValid(ItemOnMap itemOnMap, Vector2I position)
		{
			if (levelMap.IsValidPosition(position) &&
				MapUtility.GetWaterHeight(position, levelMap) == 0)
			{
				if (levelMap.GetEntityComponentAtPos<ItemOnMap>(position) == null)
				{
					List<Building> buildings = levelMap.GetEntityComponentsAtPos<Building>(position);
					foreach (Building building in buildings)
					{								
						if (MapUtility.PhysicallyOccupiesCenter(building, position))
							return false;
					}
					return true;
				}
			}
			return false;
		}
	
		private void AddItemAtPosition(ItemOnMap itemOnMap, Vector2I position)
		{
			MapUtility.AddMapEntityWithFadeIn(itemOnMap.GetComponent<MapEntity>(), levelMap, position);
		}
	
		/// <summary>
		/// Returns the first item on the map with the same item definition that is not in use,
		/// which may be the searched item itself.
		/// </summary>
		public ItemOnMap FindSimilarItem(ItemOnMap searchedItem)
		{
			// Do not merge tools for the moment, because they have
			// different life bar. The plant extraction should
			// not remove the tool itself.
			if (searchedItem.item.GetComponent<Tool>() != null)
				return null;
			ItemOnMap[] itemOnMaps = levelMap.ListMapEntitiesWithComponent<ItemOnMap>();
			foreach (ItemOnMap itemOnMap in itemOnMaps)
			{
				if (itemOnMap.item == searchedItem.item && !itemOnMap.currentlyInUse)
				{
					return itemOnMap;
				}
			}
			return null;
		}
	
		/// <summary>
		/// Picks the loose items outside warehouses nearest to the warehouse centre by squared
		/// distance, up to its empty slot count. Each goes through AddItemNearPosition 0.3 seconds
		/// apart without being re-added to the map.
		/// </summary>
		private void ManageWarehouseFinished(Warehouse warehouse)
		{
			List<ItemInstance> items = GetItemInstances(false);
			Vector2I warehouseCenter = MapUtility.GetCenterPosition(warehouse.GetComponent<MapEntity>());
			IEnumerator<ItemOnMap> enumerator = items.OrderBy(itemInstance => 
				itemInstance.GetComponent<MapEntity>().positionOnMap.DistanceSquare(warehouseCenter)).Select(itemInstance => itemInstance.GetComponent<ItemOnMap>()).GetEnumerator();
			// E.g. 10 loose items and 4 empty slots take the 4 nearest.
			ItemOnMap[] itemsToPutInWarehouse = new ItemOnMap[Mathf.Min(items.Count, warehouse.EmptySlotCount)];
			for (int i = 0; i < itemsToPutInWarehouse.Length; i++)
			{
				enumerator.MoveNext();
				itemsToPutInWarehouse[i] = enumerator.Current;
			}
			for (int i = 0; i < itemsToPutInWarehouse.Length; i++)
			{
				AddItemNearPosition(itemsToPutInWarehouse[i], warehouseCenter, 0.3f * i, null, false);
			}
		}
	
		public bool HasSkill(Skill skill, int minLevel)
		{
			return GetMaxSkillLevel(skill) >= minLevel;
		}
	
		/// <summary>
		/// True for a villager with at least six known skills, each at whole level 2 or more.
		/// </summary>
		private bool IsSkillMaster(Villager villager)
		{
			if (villager.knownSkills.Length < 6)
				return false;
			foreach (KnownSkill knownSkill in villager.knownSkills)
			{
				if ((int)knownSkill.progress < 2)
					return false;
			}
			return true;
		}
	
		public bool SoilAdded { get { return soilAdded; } set { soilAdded = value; } }
		public bool SeedPlanted { get { return seedPlanted; } set { seedPlanted = value; } }
	
		private bool soilAdded;
		private bool seedPlanted;
	
		/// <summary>
		/// True only in scenario mode when the next displayed turn reaches the time limit; e.g.
		/// limit 10 and DisplayTurn 9 give 10 &gt;= 10.
		/// </summary>
		private bool IsDeadlineReachedNextTurn()
		{
			return LevelController.Instance.GameMode == GameConstants.GameMode.Scenario && levelMap.calendar.DisplayTurn + 1 >= LevelController.Instance.CurrentScenario.timeLimit;
		}
	
		/// <summary>
		/// Survival wins show the survival panel and grant achievements; other modes mark the
		/// scenario cleared and save the campaign before the panel opens. UI input is re-enabled
		/// either way.
		/// </summary>
		public void GameWon()
		{
			AudioManager.Instance.StopInGameMusic();
			if (LevelController.Instance.GameMode == GameConstants.GameMode.Survival)
			{
				survivalVictoryPanel.GetComponent<FadingUI>().FadeIn();
				AchievementManager.Instance.UnlockAchievement(AchievementManager.AchievementId.SurvivalShipWin);
	
	
				if (GlobalControl.Instance.gameDifficulty == GameConstants.GameDifficulty.Merciless)
				{
					AchievementManager.Instance.UnlockAchievement(AchievementManager.AchievementId.MercilessWin);
				}
				
				if (!animalsHarvested)
				{
					AchievementManager.Instance.UnlockAchievement(AchievementManager.AchievementId.AnimalCare);
				}	
			}
			else
			{
				ScenarioData scenarioData = CampaignManager.Instance.GetScenarioData(LevelController.Instance.CurrentScenario);
				// Read before being overwritten, so the panel can tell a first clear from a
				// repeat.
				bool alreadyCleared = scenarioData.cleared;
				scenarioData.cleared = true;
				CampaignManager.Instance.SaveData();
				// AllMissions is granted when exactly 18 villagers are unlocked.
				if (CampaignManager.Instance.GetUnlockedVillagers().Count == 18)
					AchievementManager.Instance.UnlockAchievement(AchievementManager.AchievementId.AllMissions);
	
				scenarioVictoryPanel.SetData(alreadyCleared, LevelController.Instance.CurrentScenario.unlockedVillager);
				scenarioVictoryPanel.gameObject.SetActive(true);
				GlobalControl.Instance.openCampaignMenuOnTitleScreen = true;
			}
			InteractionManager.Instance.SetUIInteractionPermitted(true);
		}
	
		/// <summary>
		/// Sum of each living villager's food needs for one turn.
		/// </summary>
		public int GetTurnFoodConsumption()
		{
			int foodConsumption = 0;
			foreach (Villager villager in villagers)
			{
				foodConsumption += EatAndRestUtil.GetFoodNeedsQuantity(villager, this);
			}
			return foodConsumption;
		}
	}
}
