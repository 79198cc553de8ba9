/*
 * Saves and restores a running game as binary files in a "Saves" folder under persistent data.
 * Each save has three files: a .info header (SaveInfo), a .data body (SaveData) and a requested
 * screenshot; a separate campaign file also lives there. Saving turns map entities, villagers and
 * dead villagers into GameObjectData trees. Each tree records a numeric id, a prefab id and the
 * public [FieldToSave] fields of every MonoBehaviour. LoadGame reads only the header into
 * GlobalControl and loads its scene; LoadSaveData then finds the body through that stored state,
 * re-instantiates prefabs and writes the field values back. Ids go out per save through
 * gameObjectsToIds and resolve per load through idsToGameObjects, so an object listed twice comes
 * back as one instance.
 */
using System.Collections.Generic;
using Jalmeria;
using Jalmeria.Map;
using Jalmeria.Village;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.IO;
using Jalmeria.Attribute;
using Jalmeria.UI.Dialog;

namespace Jalmeria.Save
{
    public static class SaveController
    {
        /// <summary>
        /// Only QuickSave and AutoSave replace earlier saves in CreateNewSave. The type name also
        /// starts every file name, which is how RemoveAllSaves finds saves of one type.
        /// </summary>
        public enum SaveType { ManualSave, QuickSave, AutoSave }

        /// <summary>
        /// Folder under Application.persistentDataPath that holds every save, screenshot and the
        /// campaign file.
        /// </summary>
        public const string SAVE_DIR_PATH = "Saves";
        public const string SAVE_INFO_EXTENSION = ".info";
        public const string SAVE_DATA_EXTENSION = ".data";
        public const string SAVE_SCREENSHOT_EXTENSION = ".png";
        /// <summary>
        /// Shares the folder with ordinary saves, but its ".data" ending does not match
        /// SAVE_INFO_EXTENSION, so GetSaveInfos never lists it.
        /// </summary>
        public const string CAMPAIGN_SAVE_FILE_NAME = "missions.data";
        /// <summary>
        /// Filled while saving: each distinct GameObject gets the next number, from 0, the first
        /// time it is met. Only SaveGame resets it.
        /// </summary>
        private static Dictionary<GameObject, int> gameObjectsToIds;
        /// <summary>
        /// Filled while loading: maps each saved id to the instance made for it, so a later entry
        /// with the same id reuses that instance. Only LoadSaveData resets it.
        /// </summary>
        private static Dictionary<int, GameObject> idsToGameObjects;

        /// <summary>
        /// The same object passed twice in one save gets the same id. For example, the first three
        /// objects get 0, 1 and 2, and the first one again gets 0.
        /// </summary>
        public static int GetGameObjectId(GameObject gameObject)
        {
            int id;
            if (gameObjectsToIds.TryGetValue(gameObject, out id))
            {
                return id;
            }
            else
            {
                return CreateGameObjectId(gameObject);
            }
        }
        /// <summary>
        /// On a hit the prefab argument is ignored; on a miss the prefab is instantiated and
        /// registered under this id.
        /// </summary>
        public static GameObject GetGameObjectById(int id, GameObject prefab)
        {
            GameObject gameObject;
            if (idsToGameObjects.TryGetValue(id, out gameObject))
            {
                // The gameObject already created in this save has been accessed and use again
                return gameObject;
            }
            else
            {
                return CreateGameObjectWithId(id, prefab);
            }
        }

        /// <summary>
        /// Builds a fresh formatter on each call, and every save and load goes through one, so the
        /// same surrogates and binder apply in both directions.
        /// </summary>
        private static BinaryFormatter GetBinaryFormatter()
        {
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            SurrogateSelector surrogateSelector = new SurrogateSelector();
            StreamingContext streamingContext = new StreamingContext(StreamingContextStates.All);
            MonoBehaviourSurrogate monoBehaviourSurrogate = new MonoBehaviourSurrogate();

            // Field values that refer to these component types are routed through
            // MonoBehaviourSurrogate.
            surrogateSelector.AddSurrogate(typeof(Skill), streamingContext, monoBehaviourSurrogate);
            surrogateSelector.AddSurrogate(typeof(Villager), streamingContext, monoBehaviourSurrogate);
            surrogateSelector.AddSurrogate(typeof(VillagerModifier), streamingContext, monoBehaviourSurrogate);
            surrogateSelector.AddSurrogate(typeof(Jalmeria.Item.Material.MaterialEssence), streamingContext, monoBehaviourSurrogate);
            surrogateSelector.AddSurrogate(typeof(SoilLayer), streamingContext, monoBehaviourSurrogate);
            surrogateSelector.AddSurrogate(typeof(Fish), streamingContext, monoBehaviourSurrogate);
            surrogateSelector.AddSurrogate(typeof(ItemOnMap), streamingContext, monoBehaviourSurrogate);
            // typeof(System.Type).GetType() is the concrete runtime class of Type objects, so
            // stored Type values such as ComponentData.componentType go through TypeSurrogate.
            surrogateSelector.AddSurrogate(typeof(System.Type).GetType(), streamingContext, new TypeSurrogate());

            binaryFormatter.SurrogateSelector = surrogateSelector;
            // Every type named in a stream passes through SaveBinder while deserializing, and a
            // rejected type aborts the whole read with a SerializationException.
            binaryFormatter.Binder = new SaveBinder();
            return binaryFormatter;
        }

        /// <summary>
        /// For example, with a persistent data path P, saves live in "P/Saves".
        /// </summary>
        private static string SaveDirPath
        {
            get { return Application.persistentDataPath + "/" + SAVE_DIR_PATH; }
        }

        /// <summary>
        /// Writes fileName.info and fileName.data, then asks for a 320 by 180 screenshot at
        /// fileName.png. An exception escaping any step, such as folder creation or File.Create,
        /// ends the save with an error dialog, and the later steps are not run.
        /// </summary>
        public static void SaveGame(string fileName, string saveName)
        {
            try
            {
                // Ids restart at 0 for every save, so the numbers in one .data file are only
                // consistent within that file.
                gameObjectsToIds = new Dictionary<GameObject, int>();

                if (!Directory.Exists(SaveDirPath))
                {
                    Directory.CreateDirectory(SaveDirPath);
                }
                BinaryFormatter binaryFormatter = GetBinaryFormatter();
                // The header is written first. A serialization error in it is shown by
                // CreateSaveFile without throwing, so the data file is still written after it.
                CreateSaveFile(CreateSaveInfo(saveName, Village.Village.Instance.levelMap.mapName), fileName + SAVE_INFO_EXTENSION, binaryFormatter);
                CreateSaveFile(CreateSaveData(), fileName + SAVE_DATA_EXTENSION, binaryFormatter);
                // Only a request; the image file is produced by ScreenshotCapture, not here.
                ScreenshotCapture.Instance.RequestScreenshot(
                    320,
                    180,
                    GetScreenshotPath(fileName)
                );
            }
            catch (System.Exception exception)
            {
                string message = "Error Saving Game " + System.Environment.NewLine;
                message += System.Environment.NewLine;
                message += exception.ToString();
                DialogManager.Instance.errorDialog.Open("ErrorSavingData", message);
            }
        }
        /// <summary>
        /// File.Create replaces any existing file of that name. Serialization errors are reported
        /// in a dialog instead of being thrown, and the stream is closed either way. Errors while
        /// creating the file go to the caller.
        /// </summary>
        private static void CreateSaveFile(object objectToSave, string fileNameWithExtension, BinaryFormatter binaryFormatter)
        {
            FileStream fileStream = File.Create(GetSavePath(fileNameWithExtension));
            try
            {
                binaryFormatter.Serialize(fileStream, objectToSave);
            }
            catch (System.Exception exception)
            {
                string message = "Error Serializing file " + fileNameWithExtension + System.Environment.NewLine;
                message += System.Environment.NewLine;
                message += exception.ToString();
                DialogManager.Instance.errorDialog.Open("ErrorSavingData", message);
            }
            fileStream.Close();
        }

        /// <summary>
        /// Only the header is read here. The file name, level index and difficulty stored in
        /// GlobalControl are what LoadSaveData later uses to find and read the .data file.
        /// </summary>
        public static void LoadGame(string fileName)
        {
            Audio.AudioManager.Instance.StopInGameMusic();
            GlobalControl.Instance.saveFileName = fileName;
            GlobalControl.Instance.saveInfo = LoadSaveFile<SaveInfo>(fileName + SAVE_INFO_EXTENSION, GetBinaryFormatter(), null);
            GlobalControl.Instance.levelDataIndex = GlobalControl.Instance.saveInfo.levelDataIndex;
            GlobalControl.Instance.gameDifficulty = GlobalControl.Instance.saveInfo.gameDifficulty;
            LoadingManager.Instance.LoadScene(GlobalControl.Instance.saveInfo.sceneIndex);
        }

        /// <summary>
        /// A missing file returns defaultValue, which is null at every call here. A read or cast
        /// failure is thrown to the caller after the finally block closes the stream.
        /// </summary>
        private static T LoadSaveFile<T>(string fileNameWithExtension, BinaryFormatter binaryFormatter, T defaultValue)
        {
            string savePath = GetSavePath(fileNameWithExtension);
            if (File.Exists(savePath))
            {
                FileStream fileStream = File.Open(savePath, FileMode.Open);
                try
                {
                    return (T)binaryFormatter.Deserialize(fileStream);
                }
                finally
                {
                    fileStream.Close();
                }
            }
            else
            {
                return defaultValue;
            }
        }
        /// <summary>
        /// Joins with "/" on every platform, e.g. "P/Saves/missions.data".
        /// </summary>
        private static string GetSavePath(string saveNameWithExtension)
        {
            return SaveDirPath + "/" + saveNameWithExtension;
        }
        /// <summary>
        /// Uses the same base name as the other two files, e.g. "AutoSave_x" gives
        /// "P/Saves/AutoSave_x.png".
        /// </summary>
        public static string GetScreenshotPath(string fileName)
        {
            return GetSavePath(fileName + SAVE_SCREENSHOT_EXTENSION);
        }
        /// <summary>
        /// Light header read by GetSaveInfos and by LoadGame. playtime is always written as 0 here,
        /// and dateTime is local time, which QuickLoad compares to pick the newest save.
        /// </summary>
        private static SaveInfo CreateSaveInfo(string saveName, string mapName)
        {
            return new SaveInfo()
            {
                saveName = saveName,
                sceneIndex = UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex,
                levelDataIndex = LevelController.Instance.currentLevelDataIndex,
                gameMode = (LevelController.Instance.GameMode),
                mapName = mapName,
                turn = Village.Village.Instance.levelMap.calendar.DisplayTurn,
                gameDifficulty = GlobalControl.Instance.gameDifficulty,
                dateTime = System.DateTime.Now,
                playtime = 0,
                gameVersion = GlobalControl.Instance.gameVersion,
                mapSize = Village.Village.Instance.levelMap.size
            };
        }

        /// <summary>
        /// Snapshot of the running game. Villagers are saved with their direct children; map
        /// entities and dead villagers are saved without children.
        /// </summary>
        private static SaveData CreateSaveData()
        {
            SaveData saveData = new SaveData();
            saveData.turnNumber = Village.Village.Instance.levelMap.calendar.turn;
            saveData.turnDisplayOffset = Village.Village.Instance.levelMap.calendar.displayOffset;
            saveData.firstTurnNumber = Village.Village.Instance.levelMap.calendar.firstTurnNumber;
            saveData.stuckOnSameTurn = Village.Village.Instance.levelMap.calendar.stuckOnSameDay;
            saveData.nextStormsTurn = LevelController.Instance.PlannedStormsTurn;
            saveData.nextRaftDistance = LevelController.Instance.nextRaftDistance;
            saveData.mapEntities = CreateGameObjectDatas(
                Village.Village.Instance.levelMap.GetEntities()
            );
            saveData.villagers = CreateGameObjectDatas(Village.Village.Instance.Villagers, true);
            saveData.deadVillagers = CreateGameObjectDatas(Village.Village.Instance.DeadVillagers);
            saveData.heightMap = Village.Village.Instance.levelMap.GetHeightMap();
            saveData.procGenSeed = GlobalControl.Instance.seed;
            saveData.completedObjectiveIds = Village.Village.Instance.objectiveManager.GetCompletedObjectiveIds();
            saveData.seedPlanted = Village.Village.Instance.SeedPlanted;
            saveData.soilAdded = Village.Village.Instance.SoilAdded;
            saveData.tipsCurrentDisplayTimes = Village.Village.Instance.tipsManager.currentDisplayTimes;
            saveData.lastShownTipIndex = Village.Village.Instance.tipsManager.lastShownTipIndex;

            saveData.animalsHarvested = Village.Village.Instance.animalsHarvested;
            
            // Storm delays are written only in Survival mode. Other modes leave them at 0, and
            // LoadSaveData reads them back only in Survival.
            if (LevelController.Instance.GameMode == GameConstants.GameMode.Survival)
            {
                saveData.minStormDelay = LevelController.Instance.currentLevelData.generatedStormsData.minStormDelay;
                saveData.maxStormDelay = LevelController.Instance.currentLevelData.generatedStormsData.maxStormDelay;
            }

            return saveData;
        }

        /// <summary>
        /// Returns false only when an exception escapes the outer try. Errors on single map
        /// entities are collected, shown in one dialog and do not fail the load.
        /// </summary>
        public static bool LoadSaveData(Village.Village village)
        {
            System.Text.StringBuilder loadErrors = new System.Text.StringBuilder();
            // Must be emptied before any LoadGameObjects call, so saved ids resolve only to
            // instances created by this load.
            idsToGameObjects = new Dictionary<int, GameObject>();
            GlobalControl.Instance.saveInfo = null;
            try
            {
                // Runs first so that currentLevelData and GameMode reflect the saved level before
                // the Survival check and objectiveManager.Init read them.
                LevelController.Instance.SetLevelData(GlobalControl.Instance.levelDataIndex);
                SaveData saveData = LoadSaveFile<SaveData>(GlobalControl.Instance.saveFileName + SAVE_DATA_EXTENSION, GetBinaryFormatter(), null);

                if (LevelController.Instance.GameMode == GameConstants.GameMode.Survival)
                {
                    LevelController.Instance.currentLevelData.generatedStormsData.minStormDelay = saveData.minStormDelay;
                    LevelController.Instance.currentLevelData.generatedStormsData.maxStormDelay = saveData.maxStormDelay;
                }
                
                Village.Village.Instance.tipsManager.lastShownTipIndex = saveData.lastShownTipIndex;
                Village.Village.Instance.tipsManager.currentDisplayTimes = saveData.tipsCurrentDisplayTimes;
                Village.Village.Instance.SoilAdded = saveData.soilAdded;
                Village.Village.Instance.animalsHarvested = saveData.animalsHarvested;
                Village.Village.Instance.SeedPlanted = saveData.seedPlanted;                
                Village.Village.Instance.levelMap.calendar.turn = saveData.turnNumber;
                Village.Village.Instance.levelMap.calendar.displayOffset = saveData.turnDisplayOffset;
                Village.Village.Instance.levelMap.calendar.firstTurnNumber = saveData.firstTurnNumber;
                Village.Village.Instance.levelMap.calendar.stuckOnSameDay = saveData.stuckOnSameTurn;
                LevelController.Instance.PlannedStormsTurn = saveData.nextStormsTurn;
                LevelController.Instance.nextRaftDistance = saveData.nextRaftDistance;
                // Progress sits at 0.75 for the steps above; the entity loop then moves it up to
                // just under 0.9.
                LoadingManager.Instance.loadingScreen.SetProgress(0.75f);
                village.levelMap.SetHeightMap(saveData.heightMap);
                // Entities already in the loaded scene are cleared so that only the saved ones
                // remain.
                village.levelMap.RemoveAllEntities();
                MapEntity[] loadedEntities = LoadGameObjects<MapEntity>(saveData.mapEntities);
                // Updates progress about 20 times. With 100 entities the step is 5, so updates
                // fire at i = 0, 5, …, 95. With 10 entities, 10 / 20 is 0 and Max raises it to 1,
                // so every entity updates.
                int progressStep = Mathf.Max(1, loadedEntities.Length / 20);
                for (int i = 0; i < loadedEntities.Length; i++)
                {
                    MapEntity mapEntity = loadedEntities[i];
                    try
                    {
                        Building.Building building = mapEntity.GetComponent<Building.Building>();
                        if (building != null)
                        {
                            BuildingUtility.ApplyBuildingOrientation(building, building.orientation);
                            building.UpdateDisplayedElements();
                        }
                        Map.Renderer.WaterRenderer waterRenderer = mapEntity.GetComponent<Map.Renderer.WaterRenderer>();

                        if (waterRenderer != null)
                        {
                            // Coast waves stay off while entities are added one by one, and are
                            // turned back on in the renderer pass below once every entity is in
                            // place.
                            waterRenderer.enableCoastWaves = false;
                        }

                        ItemOnMap itemOnMap = mapEntity.GetComponent<ItemOnMap>();
                        // Items stored in a warehouse are not placed on the map. They are only
                        // parented under the entities root, keeping their local transform.
                        bool isNotWarehouseItem = itemOnMap == null || !itemOnMap.inWarehouse;
                        if (isNotWarehouseItem)
                        {
                            village.levelMap.AddEntity(mapEntity, true, true);
                        }
                        else
                        {
                            mapEntity.transform.SetParent(village.levelMap.GetEntitiesParent(), false);
                        }
                    }
                    catch (System.Exception e)
                    {
                        // Entries after the first are separated by blank lines around a dashed
                        // rule. Each entry names the failing entity and gives its exception.
                        loadErrors.Append((loadErrors.Length > 0 ? System.Environment.NewLine + System.Environment.NewLine + "--------------------------------------------------" + System.Environment.NewLine + System.Environment.NewLine : string.Empty) + "Processing MapEntity " + mapEntity.name + System.Environment.NewLine + System.Environment.NewLine + e.ToString());
                        // The failed entity is cleaned up, and the loop goes on with the next one.
                        MapUtility.TryCleanEntity(mapEntity);
                    }
                    if (i % progressStep == 0)
                    {
                        // For example, 100 entities at i = 50 give 0.75 + 0.15 * 50 / 100 = 0.825.
                        LoadingManager.Instance.loadingScreen.SetProgress(0.75f + 0.15f * i / loadedEntities.Length);
                    }
                }

                // Runs only after every entity is added, so the altitudes read here are final.
                // Renderers on warehouse items are skipped by the AddedToMap check.
                int minSnowAltitude = Map.Plant.PlantUtil.GetMinSnowAltitude(village.levelMap);
                Map.Renderer.MapEntityRenderer[] renderersOnMap = village.levelMap.ListMapEntitiesWithComponent<Map.Renderer.MapEntityRenderer>(false);
                foreach (Map.Renderer.MapEntityRenderer renderer in renderersOnMap)
                {
                    if (renderer.GetComponent<MapEntity>().AddedToMap)
                    {
                        // A renderer is snowy when the altitude at its entity's centre is at or
                        // above the minimum; for example, altitude 12 with a minimum of 12 is
                        // snowy.
                        renderer.snowy = village.levelMap.GetAltitude(MapUtility.GetCenterPosition(renderer.GetComponent<MapEntity>())) >= minSnowAltitude;
                        if (renderer is Map.Renderer.WaterRenderer)
                        {
                            (renderer as Map.Renderer.WaterRenderer).enableCoastWaves = true;
                        }
                        renderer.UpdateRenderer(village.levelMap);
                    }
                }

                // Villagers load after entities; an id already created for a map entity resolves
                // to that same instance.
                Jalmeria.Village.Villager[] loadedVillagers = LoadGameObjects<Jalmeria.Village.Villager>(saveData.villagers);
                foreach (var villager in loadedVillagers)
                {
                    // GetComponentInChildren checks the villager's own object first, then its
                    // children; the first ItemOnMap found becomes the equipped tool.
                    Map.ItemOnMap itemOnMap = villager.GetComponentInChildren<Map.ItemOnMap>();
                    if (itemOnMap != null)
                    {
                        villager.EquippedTool = itemOnMap;
                    }
                }

                village.SetVillagers(loadedVillagers);
                // Dead villagers go through the same id map, so one that was already loaded is
                // reused.
                village.SetDeadVillagers(LoadGameObjects<Jalmeria.Village.Villager>(saveData.deadVillagers));
                
                // Needs the level data set at the start of this method and the completed ids read
                // from the save.
                Village.Village.Instance.objectiveManager.Init(LevelController.Instance.currentLevelData.objectiveList, saveData.completedObjectiveIds);
                if (loadErrors.Length > 0)
                {
                    // Shows at most the first 10000 characters of the collected errors.
                    DialogManager.Instance.errorDialog.Open("ErrorLoadingData", loadErrors.ToString(0, Mathf.Min(10000, loadErrors.Length)));
                }

                // The seed is restored last, and only after every step above has succeeded.
                GlobalControl.Instance.seed = saveData.procGenSeed;
                return true;
            }
            catch (System.IO.EndOfStreamException e)
            {
                // A stream that ends early raises EndOfStreamException and gets its own message
                // key; any other failure uses the generic key below.
                LoadingManager.Instance.ReportError("EndOfStreamErrorMessage");
                Debug.LogError(e);
                return false;
            }
            catch (System.Exception e)
            {
                LoadingManager.Instance.ReportError("ErrorLoadingData #2");
                Debug.LogError(e);
                return false;
            }
        }

        /// <summary>
        /// Overload for lists. Like the array overload below, it turns each element into one
        /// GameObjectData, in the same order.
        /// </summary>
        private static GameObjectData[] CreateGameObjectDatas<T>(List<T> gameObjects, bool includeChildren = false)
            where T : MonoBehaviour
        {
            GameObjectData[] objectDatas = new GameObjectData[gameObjects.Count];
            for (int i = 0; i < objectDatas.Length; i++)
            {
                objectDatas[i] = CreateGameObjectData(gameObjects[i].gameObject, includeChildren);
            }
            return objectDatas;
        }
        private static GameObjectData[] CreateGameObjectDatas(MonoBehaviour[] gameObjects, bool includeChildren = false)
        {
            GameObjectData[] objectDatas = new GameObjectData[gameObjects.Length];
            for (int i = 0; i < objectDatas.Length; i++)
            {
                objectDatas[i] = CreateGameObjectData(gameObjects[i].gameObject, includeChildren);
            }
            return objectDatas;
        }

        /// <summary>
        /// Records the id, name and prefab id, plus the saved fields of each MonoBehaviour;
        /// components with no FieldToSave field are left out. Children are recorded with
        /// includeChildren false, so only one level of children is kept.
        /// </summary>
        private static GameObjectData CreateGameObjectData(GameObject gameObject, bool includeChildren = false)
        {
            GameObjectData gameObjectData = new GameObjectData();
            gameObjectData.id = GetGameObjectId(gameObject);
            gameObjectData.name = gameObject.name;
            if (gameObject.GetComponent<PrefabIdentifier>() == null)
            {
                Debug.LogError(gameObjectData.name + " has no prefab identifier");
            }
            // LoadGameObject uses this prefab id to find the prefab to instantiate.
            gameObjectData.prefabId = gameObject.GetComponent<PrefabIdentifier>().id;
            MonoBehaviour[] components = gameObject.GetComponents<MonoBehaviour>();
            for (int i = 0; i < components.Length; i++)
            {
                ComponentData componentData = GetComponentData(components[i]);
                if (componentData != null)
                {
                    gameObjectData.componentDatas.Add(componentData);
                }
            }
            if (includeChildren)
            {
                gameObjectData.children = new GameObjectData[gameObject.transform.childCount];

                for (int i = 0; i < gameObject.transform.childCount; i++)
                {
                    gameObjectData.children[i] = CreateGameObjectData(gameObject.transform.GetChild(i).gameObject, false);
                }
            }
            return gameObjectData;
        }
        /// <summary>
        /// Using Count as the next id works because entries are only added during a save, never
        /// removed, so ids run 0, 1, 2 without gaps.
        /// </summary>
        private static int CreateGameObjectId(GameObject gameObject)
        {
            int id = gameObjectsToIds.Count;
            gameObjectsToIds.Add(gameObject, id);
            return id;
        }
        /// <summary>
        /// index is the position among components of the same type on the object; the second of two
        /// identical components gets 1, so ApplyComponentData can pick the same one back. GetFields
        /// returns public fields only, so FieldToSave on a private field saves nothing. Returns
        /// null when no field qualifies.
        /// </summary>
        private static ComponentData GetComponentData(MonoBehaviour component)
        {
            ComponentData componentData = new ComponentData();
            componentData.componentType = component.GetType();
            componentData.index = Utility.IndexOf<Component>(component.GetComponents(component.GetType()), component);
            System.Reflection.FieldInfo[] infos = componentData.componentType.GetFields();
            for (int i = 0; i < infos.Length; i++)
            {
                if (IsFieldToSave(infos[i]))
                {
                    FieldData fieldData = new FieldData();
                    fieldData.name = infos[i].Name;
                    fieldData.value = infos[i].GetValue(component);
                    componentData.fieldDatas.Add(fieldData);
                }
            }

            if (componentData.fieldDatas.Count == 0)
            {
                return null;
            }
            return componentData;
        }
        /// <summary>
        /// Compares the exact attribute type, so an attribute class derived from FieldToSave does
        /// not count.
        /// </summary>
        private static bool IsFieldToSave(System.Reflection.FieldInfo info)
        {
            object[] attributes = info.GetCustomAttributes(true);
            for (int i = 0; i < attributes.Length; i++)
            {
                if (attributes[i].GetType() == typeof(FieldToSave))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Output order follows the data, and each entry is the T component of a loaded root, or
        /// the default when that object has none.
        /// </summary>
        private static T[] LoadGameObjects<T>(GameObjectData[] gameObjectDatas)
        {
            T[] loadedGameObjects = new T[gameObjectDatas.Length];
            for (int i = 0; i < loadedGameObjects.Length; i++)
            {
                loadedGameObjects[i] = LoadGameObject(gameObjectDatas[i]).GetComponent<T>();
            }
            return loadedGameObjects;
        }
        /// <summary>
        /// Looks up the prefab by its saved id, applies the saved fields, then loads children
        /// recursively and parents them under this object.
        /// </summary>
        private static GameObject LoadGameObject(GameObjectData gameObjectData)
        {
            GameObject prefab = GlobalControl.Instance.prefabDictionary.GetPrefab(gameObjectData.prefabId);

            GameObject gameObject = GetGameObjectById(gameObjectData.id, prefab);
            gameObject.name = gameObjectData.name;
            for (int i = 0; i < gameObjectData.componentDatas.Count; i++)
            {
                ApplyComponentData(gameObjectData.componentDatas[i], gameObject);
            }
            if (gameObjectData.children != null)
            {
                for (int i = 0; i < gameObjectData.children.Length; i++)
                {
                    GameObject childInstance = LoadGameObject(gameObjectData.children[i]);
                    // Uses the default SetParent overload, which keeps the child's world position.
                    childInstance.transform.SetParent(gameObject.transform);
                }
            }

            return gameObject;
        }
        /// <summary>
        /// Picks the component by type and saved index, then writes each field by name through
        /// reflection; saved field names must still exist as public fields of that type.
        /// </summary>
        private static void ApplyComponentData(ComponentData componentData, GameObject gameObject)
        {
            if (componentData.index >= gameObject.GetComponents(componentData.componentType).Length)
            {
                Debug.Log(gameObject + " ; " + componentData.componentType + " ; " + componentData.index + " ; " + gameObject.GetComponents(componentData.componentType).Length);
            }
            object component = gameObject.GetComponents(componentData.componentType)[componentData.index];
            for (int i = 0; i < componentData.fieldDatas.Count; i++)
            {
                componentData.componentType.GetField(componentData.fieldDatas[i].name).SetValue(component, componentData.fieldDatas[i].value);
            }
        }
        /// <summary>
        /// A Building instance gets a reference to the Building on its prefab. The instance is
        /// registered under the id for later lookups; GetGameObjectById calls this only when the id
        /// is absent, so Add never meets a duplicate.
        /// </summary>
        private static GameObject CreateGameObjectWithId(int id, GameObject prefab)
        {
            GameObject result = Object.Instantiate(prefab);
            Building.Building building = result.GetComponent<Building.Building>();
            if (building != null)
            {
                building.prefab = prefab.GetComponent<Building.Building>();
            }
            idsToGameObjects.Add(id, result);
            return result;
        }

        /// <summary>
        /// Keys are file names without folder or extension. The folder is created first, so a first
        /// run returns an empty table instead of failing.
        /// </summary>
        public static Dictionary<string, SaveInfo> GetSaveInfos()
        {
            Dictionary<string, SaveInfo> saveTable = new Dictionary<string, SaveInfo>();

            if (!Directory.Exists(SaveDirPath))
            {
                Directory.CreateDirectory(SaveDirPath);
            }

            string[] files = Directory.GetFiles(SaveDirPath);
            foreach (string file in files)
            {
                if (file.EndsWith(SAVE_INFO_EXTENSION))
                {
                    // Handles both separators; e.g. "P/Saves/ManualSave_a_00ff.info" starts after
                    // the last "/" and gives the name "ManualSave_a_00ff".
                    int fileNameIndex = Mathf.Max(file.LastIndexOf("\\"), file.LastIndexOf("/")) + 1;
                    string name = file.Substring(fileNameIndex, file.LastIndexOf(".") - fileNameIndex);
                    saveTable.Add(name, LoadSaveFile<SaveInfo>(name + SAVE_INFO_EXTENSION, GetBinaryFormatter(), null));
                }
            }
            return saveTable;
        }
        /// <summary>
        /// File.Delete does not throw for a file that does not exist, so a save that lacks its
        /// screenshot is still removed.
        /// </summary>
        public static void DeleteSaveFiles(string fileName)
        {
            File.Delete(GetSavePath(fileName + SAVE_DATA_EXTENSION));
            File.Delete(GetSavePath(fileName + SAVE_INFO_EXTENSION));
            File.Delete(GetSavePath(fileName + SAVE_SCREENSHOT_EXTENSION));
        }
        /// <summary>
        /// Quick and auto saves keep a single file set each by removing earlier ones of that type
        /// first; manual saves accumulate.
        /// </summary>
        public static void CreateNewSave(SaveType type, string saveName)
        {
            if (type == SaveType.QuickSave || type == SaveType.AutoSave)
            {
                RemoveAllSaves(type);
            }
            string fileName = GenerateFileName(type);
            SaveGame(fileName, saveName);
        }
        private static string GenerateFileName(SaveType type)
        {
            // Builds the name from the type, the file time in hex, then a random number padded to
            // four hex digits, e.g. 255 becomes "00ff". Random.Range with int bounds excludes
            // 65535, so the largest suffix is "fffe".
            return type.ToString() + "_" + System.DateTime.Now.ToFileTime().ToString("x") + "_" + Random.Range(0, 65535).ToString("x").PadLeft(4, '0');
        }
        /// <summary>
        /// Picks the save whose header dateTime is latest, across all save types, and does nothing
        /// when there are no saves.
        /// </summary>
        public static void QuickLoad()
        {
            Dictionary<string, SaveInfo> saveInfos = GetSaveInfos();
            string newest = null;
            foreach (string fileName in saveInfos.Keys)
            {
                // The strict > keeps the first save met when two dates are equal.
                if (newest == null || saveInfos[fileName].dateTime > saveInfos[newest].dateTime)
                {
                    newest = fileName;
                }
            }
            if (newest != null)
            {
                LoadGame(newest);
            }
        }
        /// <summary>
        /// All three files of a save match, so DeleteSaveFiles runs once per file found. The
        /// trailing "_" in the prefix keeps names of other types out.
        /// </summary>
        private static void RemoveAllSaves(SaveType type)
        {
            if (!Directory.Exists(SaveDirPath))
            {
                Directory.CreateDirectory(SaveDirPath);
            }
            string[] files = Directory.GetFiles(SaveDirPath);
            foreach (string file in files)
            {
                int fileNameIndex = Mathf.Max(file.LastIndexOf("\\"), file.LastIndexOf("/")) + 1;
                string name = file.Substring(fileNameIndex, file.LastIndexOf(".") - fileNameIndex);
                if (name.StartsWith(type.ToString() + "_"))
                {
                    DeleteSaveFiles(name);
                }
            }
        }
        /// <summary>
        /// Returns null while the campaign file does not exist yet.
        /// </summary>
        public static CampaignSaveData LoadCampaignSaveData()
        {
            return LoadSaveFile<CampaignSaveData>(CAMPAIGN_SAVE_FILE_NAME, GetBinaryFormatter(), null);
        }
        /// <summary>
        /// Creates the folder if needed, then overwrites the campaign file in full.
        /// </summary>
        public static void SaveCampaignSaveData(CampaignSaveData data)
        {
            if (!Directory.Exists(SaveDirPath))
            {
                Directory.CreateDirectory(SaveDirPath);
            }
            CreateSaveFile(data, CAMPAIGN_SAVE_FILE_NAME, GetBinaryFormatter());
        }

        /// <summary>
        /// Admits only the types that a save holds: the game's own, and the lists, arrays and
        /// system values they are made of. Any other type in a file stops its load.
        /// </summary>
        private class SaveBinder : SerializationBinder
        {
            public override System.Type BindToType(string assemblyName, string typeName)
            {
                // Resolves the assembly-qualified name; a name that cannot be resolved is rejected
                // the same way as a disallowed type.
                System.Type type = System.Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsSaveType(type))
                {
                    throw new SerializationException("A save cannot hold the type " + typeName + ", " + assemblyName);
                }
                return type;
            }

            /// <summary>
            /// For example, List&lt;int&gt;[] is allowed: an array of List with a primitive
            /// argument. Dictionary&lt;string, int&gt; is rejected: its arguments pass, but it is
            /// neither List nor in this assembly.
            /// </summary>
            private static bool IsSaveType(System.Type type)
            {
                if (type.IsArray)
                {
                    return IsSaveType(type.GetElementType());
                }
                // A generic type from the game's own assembly with allowed arguments falls through
                // to the final check and is accepted there.
                if (type.IsGenericType)
                {
                    foreach (System.Type argument in type.GetGenericArguments())
                    {
                        if (!IsSaveType(argument))
                        {
                            return false;
                        }
                    }
                    if (type.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        return true;
                    }
                }
                // The leaf types accepted are any type of this assembly, including its enums and
                // classes, plus primitives, string and DateTime.
                return type.Assembly == typeof(SaveController).Assembly || type.IsPrimitive || type == typeof(string) || type == typeof(System.DateTime);
            }
        }
    }

    /// <summary>
    /// Body of a save, written to the .data file and read back by LoadSaveData.
    /// </summary>
    [System.Serializable]
    public class SaveData
    {
        public int turnNumber;
        public int turnDisplayOffset;
        public int firstTurnNumber;
        public bool stuckOnSameTurn;
        public int[] nextStormsTurn;
        public int nextRaftDistance;
        public GameObjectData[] mapEntities;
        public GameObjectData[] villagers;
        public GameObjectData[] deadVillagers;
        public int[][] heightMap;
        public string[] completedObjectiveIds;
        public string procGenSeed;
        public int minStormDelay, maxStormDelay;
        public bool seedPlanted, soilAdded;
        public int[] tipsCurrentDisplayTimes;
        public int lastShownTipIndex;
        public bool animalsHarvested;
    }
    /// <summary>
    /// Header of a save, written to the .info file and read by GetSaveInfos and LoadGame without
    /// touching the larger .data file.
    /// </summary>
    [System.Serializable]
    public class SaveInfo
    {
        public string saveName;
        public int sceneIndex;
        public GameConstants.GameMode gameMode;
        public int levelDataIndex;
        public string mapName;
        public int turn;
        public GameConstants.GameDifficulty gameDifficulty;
        public System.DateTime dateTime;
        public int playtime;
        public string gameVersion;
        public int mapSize;
    }
}
