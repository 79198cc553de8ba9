/*
 * Runs a level's scripted flow. It picks the LevelData for survival, campaign or test play,
 * schedules storms and raft arrivals turn by turn, and plays the raft animations that bring
 * villagers in and carry them away at the end. For both storms and arrivals, a flag in LevelData
 * chooses between a predefined table keyed by turn and random generation from delay ranges.
 * PerformNewTurnEvent either finishes the new-turn process at once or leaves that to
 * OnArrivingRaftDestinationReached once the raft lands. Raft routes run from the map edge in a
 * straight line to a low shore cell, along one of eight octant directions pointing away from the
 * map centre. currentLevelData must be set, as SetLevelData does, before the other members run,
 * since nearly all of them read it.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using Unity = UnityEngine;

using Jalmeria.Storm;
using Jalmeria.Save;
using Jalmeria.Audio;
using Jalmeria.Journal;
using Jalmeria.Building;
using Jalmeria.Map;
using Jalmeria.Map.Renderer;
using Jalmeria.Map.Animation;
using Jalmeria.Village;
using Jalmeria.UI;
using Jalmeria.ProcGen;
using Jalmeria.UI.Dialog;

using FMODUnity;

using System.Collections;

namespace Jalmeria {
    public class LevelController : MonoBehaviour
    {
        

        /// <summary>
        /// Generated storm turns are kept planned at least this many turns ahead of the current
        /// turn.
        /// </summary>
        public const int MIN_STORM_GENERATION_DISTANCE = 8;
        /// <summary>
        /// Predefined storms stay in PlannedStormsDistance while their turn is greater than the
        /// current turn plus this value. At turn 10, a storm on turn 7 is kept (distance -4) and
        /// one on turn 6 is dropped.
        /// </summary>
        public const int MAX_PASSED_STORM_MEMORISATION_DISTANCE = -4;

        public LevelData survivalLevelData;
        public LevelData[] testLevelDatas;

        public LevelData currentLevelData;
        public int currentLevelDataIndex; // -1 correspond to survival and -2 is the first debug level

        [EventRef]
        public string raftArriveSound;
        [EventRef]
        public string raftLeaveSound;

        /// <summary>
        /// Lazily built pool of villager prefabs that may still arrive. See AvailableNewcomers.
        /// </summary>
        protected List<Villager> availableNewcomers = null;
        /// <summary>
        /// Absolute turns of generated storms, in ascending order except for entries inserted by
        /// PlanStormNextTurn. Past turns are not removed; they show up as negative distances.
        /// </summary>
        List<int> plannedStormsTurn;

        /// <summary>
        /// Turns left until the next generated raft. PerformNewTurnEvent decrements it each turn.
        /// </summary>
        public int nextRaftDistance;
        /// <summary>
        /// The raft currently arriving. OnArrivingRaftDestinationReached reads it back, so only one
        /// arrival can be in flight at a time.
        /// </summary>
        RaftRenderer raftInstance;
        /// <summary>
        /// Set by GenerateRaft and read both when the raft starts and when it lands.
        /// </summary>
        bool isFirstArrival;

        /// <summary>
        /// Shore cells that can receive a raft, computed once by FindPotentialRaftDests and then
        /// reused.
        /// </summary>
        List<Vector2I> potentialRaftDests = null;
        
        static LevelController instance;

        /// <summary>
        /// Copies the list in both directions, so callers never hold the live list. A null value
        /// clears the plan, and the getter then returns null.
        /// </summary>
        public int[] PlannedStormsTurn {
			get {
                return this.plannedStormsTurn == null ? null : plannedStormsTurn.ToArray();
			}
			set {
                this.plannedStormsTurn = (value == null) ? (null) : (new List<int>(value));
			}
		}
        
        /// <summary>
        /// Returns turn offsets for every planned storm in list order. For generated storms the
        /// offset is storm turn minus current turn. For predefined storms it is measured from the
        /// next turn, so a distance of 0 means the storm is planned for the turn that follows.
        /// </summary>
        public List<int> PlannedStormsDistance {
            get {
                int currentTurn = Village.Village.Instance.levelMap.calendar.turn;
                List<int> distances = new List<int>();
                if (currentLevelData.useGeneratedStorms) 
                {
                    if (plannedStormsTurn == null)
					{
                        return new List<int>();
					}

                    foreach (int stormTurn in plannedStormsTurn)
                    {
                        distances.Add(stormTurn - currentTurn);
                    }
                    return distances;
                }
                else 
                {
                    foreach (LevelData.PredefinedStormData predefinedStormData in currentLevelData.predefinedStormDatas)
                    {
                        if (predefinedStormData.turn > currentTurn + LevelController.MAX_PASSED_STORM_MEMORISATION_DISTANCE)
                        {
                            // At turn 10, a storm on turn 11 gives 11 - 11 = 0, matching the
                            // currentTurn + 1 test in GetStorm.
                            distances.Add(predefinedStormData.turn - (currentTurn + 1));
                        }
                    }
                    return distances;
                }
            }
        }
        public static LevelController Instance {
            get {
                return instance;
            }
        }
        
        // Use this for initialization
        protected virtual void Awake()
        {
            // The last controller to wake becomes the static instance.
            instance = this;
        }

        public void ExitGame() 
        {
            AudioManager.Instance.StopInGameMusic();
            Utility.QuitApplication();
        }

        /// <summary>
        /// With ask true, the callback is handed to the confirm dialog; with ask false, it runs at
        /// once.
        /// </summary>
        public void AskQuitWithoutSaving(ConfirmDialog.AnswerCallback callback, bool ask = true) 
        {
            if (ask)
            {
                DialogManager.Instance.confirmDialog.Open("QuitWithoutSavingMessage", callback);
            }
            else
            {
                callback();
            }
        }

        public void ReturnToMainMenu(bool allowWarningDisplay = true) 
        {
            AskQuitWithoutSaving(ReallyReturnToMainMenu, allowWarningDisplay);
        }

        void ReallyReturnToMainMenu() 
        {
            AudioManager.Instance.StopInGameMusic();
            // Loads the scene at build index 0.
            SceneManager.LoadScene(0);
        }
        
        /// <summary>
        /// Resets both schedules from the current turn. A minStormDelay of -1 turns off storm
        /// generation even when useGeneratedStorms is set.
        /// </summary>
        public void InitNextEventDistances() 
        {
            if (currentLevelData.useGeneratedStorms && currentLevelData.generatedStormsData.minStormDelay != -1)
            {
                this.plannedStormsTurn = new List<int>();
                int currentTurn = Village.Village.Instance.levelMap.calendar.turn;
                int calculatedTurn = currentTurn;
                // The loop runs at least once, so the list is never empty afterwards, which
                // UpdateGeneratedStormsData relies on. Random.Range on ints excludes the max: with
                // delays 3..6 from turn 0, gains of 4, 3 and 5 give turns 4, 7 and 12, and the
                // loop stops at 12 because 12 ≥ 8.
                while (calculatedTurn - currentTurn < LevelController.MIN_STORM_GENERATION_DISTANCE)
                {
                    calculatedTurn += UnityEngine.Random.Range(currentLevelData.generatedStormsData.minStormDelay, currentLevelData.generatedStormsData.maxStormDelay);
                    this.plannedStormsTurn.Add(calculatedTurn);
                }
            }
            if (currentLevelData.useGeneratedArrivals)
            {
                // Starting from 0 makes the first generated raft come exactly one random delay
                // after this call.
                nextRaftDistance = 0;
                CalculateNextRaftDistance();
            }
        }

        public void OnLevelStart(TurnReportData turnReportData) 
        {
            GenerateFirstRaftArrival(turnReportData);
        }
        
        /// <summary>
        /// Adds at most one storm per call, and only when the last planned storm is fewer than
        /// MIN_STORM_GENERATION_DISTANCE turns away. Requires a non-empty list.
        /// </summary>
        void UpdateGeneratedStormsData() 
        {
            int lastTurn = this.plannedStormsTurn[this.plannedStormsTurn.Count - 1];
            if (lastTurn - Village.Village.Instance.levelMap.calendar.turn < LevelController.MIN_STORM_GENERATION_DISTANCE) 
            {
                this.plannedStormsTurn.Add(lastTurn + UnityEngine.Random.Range(currentLevelData.generatedStormsData.minStormDelay, currentLevelData.generatedStormsData.maxStormDelay));
            }
        }

        /// <summary>
        /// Assumes ascending distances: the first 0 means a storm this turn, and the first positive
        /// value ends the search. Negative, already-passed entries are skipped.
        /// </summary>
        private bool GeneratedStormHappensThisTurn() 
        {
            List<int> plannedStorms = this.PlannedStormsDistance;
            foreach (var distance in plannedStorms)
            {
                if (distance == 0)
                    return true;
                else if (distance > 0)
                    return false;
            }

            return false;
        }

        /// <summary>
        /// Picks uniformly among the storms whose season list contains the current calendar season.
        /// Returns null when none match.
        /// </summary>
        private AbstractStorm GetStormPrefab(int turn) 
		{
            List<AbstractStorm> availableStormPrefabs = new List<AbstractStorm>();
            
            foreach (LevelData.GeneratedStormsData.StormData stormData in currentLevelData.generatedStormsData.stormDatas)
            {
                if (Utility.Contains(stormData.seasons, Village.Village.Instance.levelMap.calendar.Season))
				{
                    availableStormPrefabs.Add(stormData.storm);
				}
            }

            if (availableStormPrefabs.Count == 0)
            {
                return null;
            }

            return availableStormPrefabs[UnityEngine.Random.Range(0, availableStormPrefabs.Count)];
        }

        public AbstractStorm GetNextStormPrefab() 
        {
            if (currentLevelData.useGeneratedStorms && currentLevelData.generatedStormsData.minStormDelay != -1) 
            {
                // Requires at least one planned storm; the prefab choice is random on every call.
                return GetStormPrefab(this.PlannedStormsTurn[0]);
            }
            else 
            {
                int currentTurn = Village.Village.Instance.levelMap.calendar.turn;
                // Returns the first entry in array order whose turn is not before the current
                // turn.
                for (int i = 0; i < currentLevelData.predefinedStormDatas.Length; i++)
                {
                    if (currentLevelData.predefinedStormDatas[i].turn >= currentTurn)
                    {
                        return currentLevelData.predefinedStormDatas[i].storm;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the storm for this turn or null. Generated mode first tops up the plan; a
        /// forceStorm set on GlobalControl then overrides the schedule.
        /// </summary>
        public AbstractStorm GetStorm() 
        {
            if (currentLevelData.useGeneratedStorms && currentLevelData.generatedStormsData.minStormDelay != -1)
            {
                UpdateGeneratedStormsData();

                if(GlobalControl.Instance.forceStorm != null) 
                {
                    return GlobalControl.Instance.forceStorm;
                } 
                else if (GeneratedStormHappensThisTurn())
                {
                    return GetStormPrefab(Village.Village.Instance.levelMap.calendar.turn);
                }
                return null;
            }
            else 
            {
                for (int i = 0; i < currentLevelData.predefinedStormDatas.Length; i++)
                {
                    // Predefined storms fire on the turn before their listed turn number,
                    // consistent with the offset in PlannedStormsDistance.
                    if (currentLevelData.predefinedStormDatas[i].turn == Village.Village.Instance.levelMap.calendar.turn + 1)
                    {
                        return currentLevelData.predefinedStormDatas[i].storm;
                    }
                }
                return null;
            }
        }
        
        /// <summary>
        /// Decides whether newcomers arrive this turn and returns how many. With none, the turn is
        /// finished here. Otherwise the raft is launched and OnArrivingRaftDestinationReached
        /// finishes the turn when it lands.
        /// </summary>
        public int PerformNewTurnEvent(TurnReportData turnReportData)
        {
            Villager[] newcomers = null;
            bool generatePath = true;
            Vector2I raftStartPos = new Vector2I();
            Vector2I raftEndPos = new Vector2I();
            RaftRenderer specialRaft = null;

            if (currentLevelData.useGeneratedArrivals) 
            {
                nextRaftDistance--;
                // The next delay is added on top of the value that just reached 0 or below.
                // GenerateNewcomers may still return null or an empty array, which is handled
                // below as no arrival.
                if (nextRaftDistance <= 0)
                {
                    CalculateNextRaftDistance();
                    newcomers = GenerateNewcomers();
                    generatePath = true;
                }
            }
            else 
            {
                LevelData.PredefinedArrivalData predefinedArrivalData = GetPredefinedArrivalData(Village.Village.Instance.levelMap.calendar.turn);
                if (predefinedArrivalData != null) 
                {
                    newcomers = predefinedArrivalData.newcomers;
                    generatePath = predefinedArrivalData.generatePath;
                    specialRaft = predefinedArrivalData.specialRaftPrefab;
                    if (!generatePath)
                    {
                        raftStartPos = predefinedArrivalData.startPos;
                        raftEndPos = predefinedArrivalData.endPos;
                    }
                }
            }

            // Recording an empty array keeps turnReportData.newcomers non-null for turns without
            // an arrival.
            if (newcomers == null || newcomers.Length == 0) 
            {
                turnReportData.newcomers = new Villager[0];
                Village.Village.Instance.FinishNewTurnProcess();
            }
            else 
            {
                GenerateRaft(newcomers, false, generatePath, raftStartPos, raftEndPos, specialRaft, turnReportData);
            }
            return newcomers == null ? 0 : newcomers.Length;
        }

        /// <summary>
        /// Brings in the team chosen on GlobalControl as the first arrival. In predefined mode, the
        /// entry for turn 0 supplies only the route and raft prefab and must exist, because it is
        /// dereferenced without a check.
        /// </summary>
        public void GenerateFirstRaftArrival(TurnReportData turnReportData) 
        {
            Villager[] newcomers = GlobalControl.Instance.selectedTeam;
            bool generatePath;
            RaftRenderer specialRaft = null;
            Vector2I raftStartPos = new Vector2I();
            Vector2I raftEndPos = new Vector2I();

            if (currentLevelData.useGeneratedArrivals)
            {
                newcomers = GlobalControl.Instance.selectedTeam;
                generatePath = true;
            }
            else 
            {
                LevelData.PredefinedArrivalData predefinedArrivalData = GetPredefinedArrivalData(0);
                generatePath = predefinedArrivalData.generatePath;
                specialRaft = predefinedArrivalData.specialRaftPrefab;
                if (!generatePath)
                {
                    raftStartPos = predefinedArrivalData.startPos;
                    raftEndPos = predefinedArrivalData.endPos;
                }
            }

            GenerateRaft(newcomers, true, generatePath, raftStartPos, raftEndPos, specialRaft, turnReportData);
        }
        
        // Update is called once per frame
        void Update()
        {
            // The HUD toggle key works only while map interaction is allowed and no interaction
            // blocker is active.
            if (InteractionManager.Instance != null && InteractionManager.Instance.MapInteractionPermitted && InteractionManager.Instance.EnabledInteractionBlockerCount == 0 && RebindableInput.GetKeyDown("Toggle HUD")) 
            {
                UIManager.Instance.ToggleHUD();
            }
        }

        /// <summary>
        /// Ends a campaign level. Items stored on the empty raft's warehouse slots and the raft
        /// itself fade out. A leaving raft carrying every living villager then sails from the empty
        /// raft's cell to the configured end position.
        /// </summary>
        public void OnLevelEnd(MapEntity emptyRaft)
        {
            Warehouse warehouse = emptyRaft.GetComponent<Warehouse>();
            if (warehouse != null) 
            {
                foreach(StorageSlot storageSlot in warehouse.storageSlots) 
                {
                    if (storageSlot.itemOnMap != null)
                    {                        
                        MapUtility.RemoveMapEntityWithFadeOut(storageSlot.itemOnMap.GetComponent<MapEntity>(), Village.Village.Instance.levelMap, true, MapEntityRenderer.DEFAULT_FADE_DURATION);
                    }
                }
            }

            float fadeDuration = MapEntityRenderer.DEFAULT_FADE_DURATION;
            MapUtility.RemoveMapEntityWithFadeOut(emptyRaft, Village.Village.Instance.levelMap, true, fadeDuration);
            
            RaftRenderer raftRenderer = Instantiate(currentLevelData.campaignLevelEndData.leavingRaftPrefab);
            raftRenderer.villagers = Village.Village.Instance.Villagers.ToArray();
            // The fade duration doubles as the departure delay, so the leaving raft moves only
            // after the empty raft has faded.
            StartCoroutine(StartRaftLeaving(raftRenderer, emptyRaft.positionOnMap, currentLevelData.campaignLevelEndData.raftEndPos, fadeDuration));
        }

        /// <summary>
        /// Random.Range on ints never returns maxRaftDelay, so delays span min to max minus one.
        /// </summary>
        private void CalculateNextRaftDistance() 
        {
            nextRaftDistance += UnityEngine.Random.Range(currentLevelData.generatedArrivalsData.minRaftDelay, currentLevelData.generatedArrivalsData.maxRaftDelay);
        }

        /// <summary>
        /// Returns the first arrival entry whose turn matches exactly, or null.
        /// </summary>
        private LevelData.PredefinedArrivalData GetPredefinedArrivalData(int turn) 
        {
            for(int i = 0; i < currentLevelData.predefinedArrivalDatas.Length; i++) 
            {
                if (currentLevelData.predefinedArrivalDatas[i].turn == turn)
                    return currentLevelData.predefinedArrivalDatas[i];
            }
            return null;
        }

        private void GenerateRaft(Villager[] newcomerPrefabs, bool firstArrival, bool generateRoute, Vector2I raftStartPos, Vector2I raftEndPos, RaftRenderer specialRaftPrefab, TurnReportData turnReportData) 
        {
            isFirstArrival = firstArrival;
            // A special prefab wins. Otherwise 1–2 newcomers get the two-spot raft and 3 or more
            // get the three-spot raft.
            RaftRenderer raftPrefab = specialRaftPrefab != null ? specialRaftPrefab : newcomerPrefabs.Length < 3 ? currentLevelData.raft2SpotsPrefab : currentLevelData.raft3SpotsPrefab;
            if (generateRoute) 
            {
                this.GetRandomRaftRoute(raftPrefab.GetComponent<MapEntity>(), out raftStartPos, out raftEndPos);
            }
            StartRaftArrival(newcomerPrefabs, raftPrefab, raftStartPos, raftEndPos, turnReportData);
        }

        /// <summary>
        /// Returns null once the village is at the living-villager cap. Otherwise it draws distinct
        /// villagers at random and removes them from the pool, so none can arrive twice.
        /// </summary>
        private Villager[] GenerateNewcomers(int newcomersQuantity = -1)
        {
            if (Village.Village.Instance.Villagers.Count >= GameConstants.Instance.maxAliveVillagersCount)
                return null;

            if (newcomersQuantity == -1)
            {
                // Range(1, 3) yields 1 or 2. With cap 10, 9 alive, 5 available and a roll of 2:
                // min(min(5, 2), 1) = 1 newcomer.
                newcomersQuantity = Mathf.Min(Mathf.Min(AvailableNewcomers.Count, UnityEngine.Random.Range(1, 3)), GameConstants.Instance.maxAliveVillagersCount - Village.Village.Instance.Villagers.Count);
            }

            // Clamps an explicit quantity to the pool size. An empty pool yields an empty array.
            newcomersQuantity = Mathf.Min(newcomersQuantity, AvailableNewcomers.Count);
            Villager[] newcomers = new Villager[newcomersQuantity];
            for (int i = 0; i < newcomersQuantity; i++)
            {
                newcomers[i] = AvailableNewcomers[UnityEngine.Random.Range(0, AvailableNewcomers.Count)];
                // The getter call on the line above has already built the field, so removing
                // through it is valid here.
                availableNewcomers.Remove(newcomers[i]);
            }
            return newcomers;
        }

        /// <summary>
        /// Spawns the raft and its passengers at the start cell and sends it to the end cell. It
        /// blocks all interactions and has the camera follow the raft until
        /// OnArrivingRaftDestinationReached restores both.
        /// </summary>
        private void StartRaftArrival(Villager[] newcomerPrefabs, RaftRenderer raftPrefab, Vector2I raftStartPos, Vector2I raftEndPos, TurnReportData turnReportData)
        {
            RuntimeManager.PlayOneShot(raftArriveSound);
            // The camera jumps to the raft on the first arrival and glides to it on later ones.
            MainCamera.Instance.SmoothMapEntityFollowing = !isFirstArrival;
            InteractionManager.Instance.SetAllInteractionsPermitted(false);

            raftInstance = Utility.Instantiate(raftPrefab);
            raftInstance.villagers = InstantiateNewcomers(newcomerPrefabs);
            if (turnReportData != null)
            {
                turnReportData.newcomers = raftInstance.villagers;
            }

            raftInstance.GetComponent<MapEntity>().positionOnMap = raftStartPos;

            MovingOnWater movingOnWater = raftInstance.GetComponent<MovingOnWater>();
            movingOnWater.SetSimplePath(raftStartPos, raftEndPos);
            // Each raft is a fresh instance, so the listener is attached only once per raft.
            movingOnWater.onDestinationReached.AddListener(OnArrivingRaftDestinationReached);
            
            MapEntity mapEntity = raftInstance.GetComponent<MapEntity>();
            Village.Village.Instance.levelMap.AddEntity(mapEntity, true, true);
            
            MainCamera.Instance.FollowedMapEntity = mapEntity;

            movingOnWater.Go();
        }
        
        /// <summary>
        /// Coroutine for the departing raft. It fades the raft in at the start cell and disables
        /// interactions and the HUD. It then waits delayTime before moving, and reaching the end
        /// triggers OnLeavingRaftDestinationReached.
        /// </summary>
        private IEnumerator StartRaftLeaving(RaftRenderer raftInstance, Vector2I raftStartPos, Vector2I raftEndPos, float delayTime) 
        {
            AudioManager.Instance.StopInGameMusic();
            RuntimeManager.PlayOneShot(raftLeaveSound);

            MapEntity mapEntity = raftInstance.GetComponent<MapEntity>();
            mapEntity.positionOnMap = raftStartPos;

            MainCamera.Instance.FollowedMapEntity = mapEntity;

            MovingOnWater movingOnWater = raftInstance.GetComponent<MovingOnWater>();
            movingOnWater.SetSimplePath(mapEntity.positionOnMap, raftEndPos);
            movingOnWater.onDestinationReached.AddListener(OnLeavingRaftDestinationReached);

            MapUtility.AddMapEntityWithFadeIn(mapEntity, Village.Village.Instance.levelMap, raftStartPos, true, MapEntityRenderer.DEFAULT_FADE_DURATION);

            MainCamera.Instance.FollowedMapEntity = mapEntity;
            
            InteractionManager.Instance.SetAllInteractionsPermitted(false);
            UIManager.Instance.SetHUDEnabled(false);

            yield return new WaitForSeconds(delayTime);

            movingOnWater.Go();
        }

        /// <summary>
        /// Clones the prefabs under the alive-villager container, in the same order as the input.
        /// </summary>
        private Villager[] InstantiateNewcomers(Villager[] newcomerPrefabs)
        {
            Villager[] newcomers = new Villager[newcomerPrefabs.Length];
            for (int i = 0; i < newcomerPrefabs.Length; i++) 
            {
                newcomers[i] = Instantiate(newcomerPrefabs[i], Village.Village.Instance.aliveVillagerList.transform);
                // Restores the prefab name, which Unity's Instantiate otherwise suffixes with
                // "(Clone)".
                newcomers[i].name = newcomerPrefabs[i].name;

                // A startWithHours of -1 keeps the villager's own time values.
                if (currentLevelData.startWithHours != -1) 
                {
                    newcomers[i].actionTime = newcomers[i].turnProducedTime = currentLevelData.startWithHours;
                }
            }
            return newcomers;
        }

        /// <summary>
        /// Tries shore cells in random order without repeats until one yields a clear straight
        /// route. If none succeeds, the out values are those left by the last attempt, or defaults
        /// if no attempt ran.
        /// </summary>
        public void GetRandomRaftRoute(MapEntity raftEntity, out Vector2I startPos, out Vector2I endPos) 
        {
            startPos = new Vector2I();
            endPos = new Vector2I();
            
            if (this.potentialRaftDests == null) 
            {
                FindPotentialRaftDests();
            }
            
            LevelMap levelMap = Village.Village.Instance.levelMap;
            List<Vector2I> remainingDests = new List<Vector2I>(this.potentialRaftDests);

            bool foundRoute = false;
            Unity.Vector2 mapCenter = new Unity.Vector2(levelMap.size / 2f, levelMap.size / 2f);
            
            while (!foundRoute && remainingDests.Count > 0)
            {
                int destIndex = UnityEngine.Random.Range(0, remainingDests.Count);
                Vector2I maybeEndPos = remainingDests[destIndex];
                remainingDests.RemoveAt(destIndex);

                // The route direction points from the map centre through the shore cell, so rafts
                // come in from the edge on that cell's side of the map. A cell exactly at the
                // centre has no direction and is skipped.
                Unity.Vector2 dir = (Unity.Vector2)maybeEndPos - mapCenter;
                if (dir.x != 0 || dir.y != 0)
                {
                    dir.Normalize();
                    // Acos gives 0..π; negating it for negative y and wrapping into 0..2π yields a
                    // full-circle angle.
                    float angle = Mathf.Acos(dir.x);

                    if (dir.y < 0)
                    {
                        angle = -angle;
                    }

                    angle = (angle + Mathf.PI * 2) % (Mathf.PI * 2);

                    // Rounds the angle to one of eight octants: (0, 1) gives π/2 and index 2, and
                    // (0.7, -0.7) gives 7π/4 and index 7. A value that rounds to 8 wraps to 0.
                    int neighbourIndex = Mathf.RoundToInt(angle / (Mathf.PI * 2) * 8);
                    if (neighbourIndex == 8)
                        neighbourIndex = 0;

                    Vector2I neighbourVector = MapUtility.STRAIGHT_AND_DIAGONAL_NEIGHBOUR_VECTORS[neighbourIndex];
                    // The callee's out parameters are declared in endPos, startPos order. The
                    // caller's startPos therefore receives the edge cell and its endPos the first
                    // clear sea cell by the shore.
                    if (CanFollowDirection(maybeEndPos, neighbourVector, levelMap, raftEntity, out startPos, out endPos))
                    {
                        foundRoute = true;
                    }
                } 
            }
        }
        
        
        /// <summary>
        /// Walks from the shore cell in the given direction. Land is passed over until the first
        /// cell where the whole raft footprint is sea and free of entities; that cell becomes
        /// endPos. After that, any blocked or non-sea cell fails the route. The last in-bounds cell
        /// before leaving the map becomes startPos.
        /// </summary>
        bool CanFollowDirection(Vector2I groundCell, Vector2I direction, LevelMap levelMap, MapEntity raftEntity, out Vector2I endPos, out Vector2I startPos) 
        {
            endPos = new Vector2I();
            startPos = new Vector2I();
            bool reachedEnd = false;
            bool hasStartedGoingOnSea = false;
            
            Vector2I cell = groundCell;
            while(!reachedEnd) 
            {
                cell += direction;
                // Bounds use the raft's width and height, so the whole footprint must fit inside
                // the map.
                if (cell.x < 0 || cell.y < 0 || cell.x + raftEntity.physicsModel.Width > levelMap.size || cell.y + raftEntity.physicsModel.Height > levelMap.size) 
                {
                    endPos = cell - direction;
                    reachedEnd = true;
                }
                else 
                {
                    bool onSea = IsOnSea(levelMap, raftEntity, cell) && MapUtility.GetCollidingEntities(levelMap, raftEntity, cell.x, cell.y).Count == 0;
                    if (!hasStartedGoingOnSea && onSea) 
                    {
                        hasStartedGoingOnSea = true;
                        startPos = cell;
                    }
                    else if (hasStartedGoingOnSea && !onSea)
                    {
                        return false;
                    }
                }
            }
            // Fails if no sea was ever reached, or if the sea stretch is a single cell.
            return hasStartedGoingOnSea && startPos != endPos;
        }

        /// <summary>
        /// True only if every cell under the entity's footprint, offset to the given position, is
        /// sea.
        /// </summary>
        bool IsOnSea(LevelMap levelMap, MapEntity entity, Vector2I position) 
        {
            for(int i = 0; i < entity.physicsModel.Width; i++)
            {
                for (int j = 0; j < entity.physicsModel.Height; j++)
                {
                    if (!MapUtility.IsSea(new Vector2I(position.x + i, position.y + j), levelMap))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Collects every cell with altitude from 0 up to, but not including,
        /// maxHeightForRaftArrival that has a sea neighbour.
        /// </summary>
        private void FindPotentialRaftDests()
        {
            this.potentialRaftDests = new List<Vector2I>();
            LevelMap levelMap = Village.Village.Instance.levelMap;
            for (int j = 0; j < levelMap.size; j++)
            {
                for (int i = 0; i < levelMap.size; i++)
                {
                    MapCell currentCell = levelMap.GetCell(j, i);
                    if (currentCell.Altitude >= 0 
                        && currentCell.Altitude < GameConstants.Instance.maxHeightForRaftArrival
                        && MapUtility.HasSeaNeighbour(levelMap, currentCell.Position))
                    {
                        this.potentialRaftDests.Add(currentCell.Position);
                    }
                }
            }
        }
        
        /// <summary>
        /// Moves the passengers into the village, then swaps the moving raft for its empty-raft
        /// entity at the same spot. The first arrival also reveals the level-start entities and
        /// starts the stock manager. Later arrivals raise the newcomers' alert and finish the
        /// pending turn.
        /// </summary>
        public void OnArrivingRaftDestinationReached()
        {
            foreach(var villager in raftInstance.villagers)
            {
                Village.Village.Instance.AddVillager(villager);
            }
            
            MapEntity emptyRaft = Utility.Instantiate(raftInstance.emptyRaftEntityPrefab);

            if (emptyRaft is Building.Building)
            {
                Village.Village.Instance.BuildingConstructionFinished(emptyRaft as Building.Building);
            }

            LevelMap levelMap = Village.Village.Instance.levelMap;

            // The empty raft fades in at the moving raft's position, which must be read before the
            // moving raft is removed.
            MapUtility.AddMapEntityWithFadeIn(emptyRaft, Village.Village.Instance.levelMap, raftInstance.GetComponent<MapEntity>().positionOnMap, true, MapEntityRenderer.DEFAULT_FADE_DURATION);
            MapUtility.RemoveMapEntityWithFadeOut(raftInstance.GetComponent<MapEntity>(), levelMap, true, MapEntityRenderer.DEFAULT_FADE_DURATION);



            // Releases the camera and re-enables the interactions that StartRaftArrival turned
            // off.
            MainCamera.Instance.FollowedMapEntity = null;
            InteractionManager.Instance.SetAllInteractionsPermitted(true);
            
            if (isFirstArrival) 
            {
                UIManager.Instance.SetHUDEnabled(true);
                foreach (MapEntity mapEntityToEnableOnStart in levelMap.enableOnLevelStart) 
                {
                    mapEntityToEnableOnStart.gameObject.SetActive(true);
                    MapUtility.AddMapEntityWithFadeIn(mapEntityToEnableOnStart, levelMap, mapEntityToEnableOnStart.positionOnMap, false, MapEntityRenderer.DEFAULT_FADE_DURATION);
                    if (mapEntityToEnableOnStart is Building.Building) 
                    {
                        Village.Village.Instance.BuildingConstructionFinished(mapEntityToEnableOnStart as Building.Building);
                    }
                }
                Village.Village.Instance.stockManager.Init();
            }
            else 
            {
                Village.Village.Instance.eventReportManager.Newcomers(new List<Villager>(raftInstance.villagers));
                Village.Village.Instance.FinishNewTurnProcess();
            }
        }

        public void SetLevelData(int levelIndex) 
        {
            // The index must be stored before the next line, because CurrentScenario reads it.
            this.currentLevelDataIndex = levelIndex;
            // -1 selects survival, 0 and above select the campaign scenario at that index, and -2,
            // -3 and so on map to test levels 0, 1 and so on.
            currentLevelData = levelIndex == -1 ? survivalLevelData : levelIndex >= 0 ? CurrentScenario.levelData : testLevelDatas[-levelIndex - 2];

            // Test levels also replace the selected team with their own test team.
            if (levelIndex < -1)
            {
                GlobalControl.Instance.selectedTeam = currentLevelData.testSelectedTeam;
            }
        }

		/// <summary>
		/// Valid only for campaign indexes 0 and above.
		/// </summary>
		public Scenario CurrentScenario
		{
			get
			{
				return CampaignManager.Instance.scenarios[currentLevelDataIndex];
			}
		}

		public bool IsCurrentLevelCampaign() 
        {
            return this.currentLevelDataIndex >= 0;
        }

        /// <summary>
        /// Returns the predefined storm with the smallest turn strictly after currentTurn, whatever
        /// the array order, or null.
        /// </summary>
        LevelData.PredefinedStormData GetNextStormData(int currentTurn) 
		{
            LevelData.PredefinedStormData next = null;
            foreach (LevelData.PredefinedStormData predefinedStormData in currentLevelData.predefinedStormDatas)
			{
                if (predefinedStormData.turn > currentTurn)
				{
                    if (next == null || predefinedStormData.turn < next.turn) 
                    {
                        next = predefinedStormData;
                    }
				}
			}
            return next;
        }

        void LevelFinished() 
        {
            // Every index other than -1, test levels included, sets the title screen to open the
            // campaign menu.
            if (currentLevelDataIndex != -1) 
            {
                GlobalControl.Instance.openCampaignMenuOnTitleScreen = true;
            }
        }

        /// <summary>
        /// After the leaving raft arrives, the game returns to the menu without the
        /// unsaved-progress prompt.
        /// </summary>
        void OnLeavingRaftDestinationReached() 
        {
            LevelFinished();
            ReturnToMainMenu(false);
        }

        /// <summary>
        /// Survival and test indexes (all negative) both report Survival.
        /// </summary>
        public GameConstants.GameMode GameMode {
            get {
                return currentLevelDataIndex <= -1 ? GameConstants.GameMode.Survival : GameConstants.GameMode.Campaign;
            }
        }

        /// <summary>
        /// Built once from the unlocked villagers whose prefab id matches no living or dead
        /// villager. After that, it changes only through GenerateNewcomers.
        /// </summary>
        List<Villager> AvailableNewcomers {
            get {
                if (availableNewcomers == null) 
                {
                    List<Villager> usedVillagers = new List<Villager>(Village.Village.Instance.Villagers);
                    usedVillagers.AddRange(Village.Village.Instance.DeadVillagers);

                    availableNewcomers = new List<Villager>();
                    foreach (Villager unlockedVillager in CampaignManager.Instance.GetUnlockedVillagers())
                    {
                        if (!Contains(usedVillagers, unlockedVillager)) 
                        {
                            availableNewcomers.Add(unlockedVillager);
                        }
                    }
                }

                return availableNewcomers;
            }
        }

        bool Contains(List<Villager> usedVillagers, Villager villager)
        {
            // Matches by PrefabIdentifier id rather than object reference, so an instantiated
            // villager matches the prefab it came from.
            string comparisonId = villager.GetComponent<PrefabIdentifier>().id;
            foreach (Villager v in usedVillagers) 
            {
                if (v.GetComponent<PrefabIdentifier>().id == comparisonId) 
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Puts the current turn at the front of the list. Its distance of 0 is seen first, so
        /// GeneratedStormHappensThisTurn returns true while the turn is unchanged.
        /// </summary>
        public void PlanStormNextTurn() 
        {
            plannedStormsTurn.Insert(0, Village.Village.Instance.levelMap.calendar.turn);
        }
    }
}
