/*
 * Previews the building selected in buildTabContent as a ghost centred on the hovered cell, with a
 * valid or invalid marker per footprint cell, localized constraint lines in feedbackContainer and,
 * for a FishingBuilding, zone markers on qualifying water. Each pointer entry or rotation rebuilds
 * the ghost through InstantiateEntity, whose IsPositionValid call refreshes positionValid and
 * entitiesToOverride. A left click on a valid spot calls TryStartSite; on an invalid spot it
 * flashes the lines red, and a right click cancels. StartSite turns the ghost into a real
 * building: it removes the recorded colliding entities, moves loose items aside, swaps the ghost
 * for the building and raises onBuildingConstructionStarted.
 */
using DG.Tweening;
using Jalmeria.Building;
using Jalmeria.Localization;
using Jalmeria.Map;
using Jalmeria.Map.Renderer;
using Jalmeria.Recipe;
using Jalmeria.UI.MapUI;
using Jalmeria.UI.Tab;
using Jalmeria.UI.Tab.Content;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalmeria.Village.Manager
{
    public class BuildTool : AbstractMapInteractionTool
    {
        /// <summary>
        /// Supplies SelectedBuilding for every preview and receives the TryStartSite,
        /// BackToSelectRecipeMode and OnBuildingPlaced calls.
        /// </summary>
        public BuildTabContent buildTabContent;
        /// <summary>
        /// Marker prefabs are instantiated once per footprint cell, chosen by that cell's entry in
        /// the validity grid.
        /// </summary>
        public MapEntity validBuildingCellEntityPrefab;
        public MapEntity invalidBuildingCellEntityPrefab;
        /// <summary>
        /// Instantiated once for each water cell in a FishingBuilding's radius that passes the zone
        /// checks.
        /// </summary>
        public MapEntity fishingZoneEntityPrefab;
        /// <summary>
        /// Parent of the constraint lines. It is emptied on every validity check, and its Text
        /// children are what flash red on an invalid click.
        /// </summary>
        public GameObject feedbackContainer;
        public LocalizedUIText feedbackLinePrefab;
        [FMODUnity.EventRef]
        public string rotateBuildingSound;

        /// <summary>
        /// Current preview clone, null whenever no preview is on the map; its markers live in
        /// feedbackEntities and must be removed before it.
        /// </summary>
        MapEntity ghostBuildingEntity;
        List<MapEntity> feedbackEntities;
        /// <summary>
        /// Result of the latest validity check; false when no ghost exists or the footprint does
        /// not fit on the map.
        /// </summary>
        bool positionValid;
        /// <summary>
        /// Requested quarter turns, 0 to 3, kept across cells and buildings; InstantiateEntity
        /// narrows it per building without changing it.
        /// </summary>
        int rotation;
        /// <summary>
        /// Kept so a rotation can rebuild the ghost at the same cell; it is null while the pointer
        /// is off every cell, which disables rotation.
        /// </summary>
        MapCell hoveredCell;
        MapEntity buildingBeingPlaced;
        /// <summary>
        /// Entities colliding with the ghost at its latest checked position, written by
        /// GetCollidingEntities and removed from the map by StartSite.
        /// </summary>
        List<MapEntity> entitiesToOverride;

        public BuildTool() : base(true, false)
        {
            // Created once, and cleared rather than replaced after each preview.
            feedbackEntities = new List<MapEntity>();
        }

        public override void MouseDownOnCell(MapCell cell, PointerEventData.InputButton button)
        {
            base.MouseDownOnCell(cell, button);

            if (InteractionManager.Instance.UIInteractionPermitted)
            {
                switch (button)
                {
                    case PointerEventData.InputButton.Left:
                        if (!canDrag) //make sure we only place a building once at a time even when dragging
                        {
                            // positionValid belongs to the ghost built on the last entry or
                            // rotation, so a click with no ghost counts as invalid.
                            if (positionValid)
                            {
                                buildTabContent.TryStartSite();
                            } else
                            {
                                foreach (Text text in feedbackContainer.GetComponentsInChildren<Text>())
                                {
                                    // Four yoyo loops of 0.25 s go red, back, red and back, so
                                    // each line ends on its starting colour after one second.
                                    text.DOColor(Color.red, 0.25f).SetLoops(4, DG.Tweening.LoopType.Yoyo);
                                }
                            }
                        }
                        break;
                    case PointerEventData.InputButton.Right:
                        // Right click cancels placement: the preview and its markers go, and the
                        // tab returns to recipe selection.
                        RemoveGhostBuilding();
                        buildTabContent.BackToSelectRecipeMode();
                        ClearOverlappingEntities();
                        break;
                }
            }
        }

        public override void MouseEnterCell(MapCell cell)
        {
            base.MouseEnterCell(cell);

            if (InteractionManager.Instance.UIInteractionPermitted)
            {
                hoveredCell = cell;
                // SelectedBuilding is dereferenced here, so it must be set whenever this tool
                // receives pointer entries.
                InstantiateEntity(buildTabContent.SelectedBuilding.GetComponent<MapEntity>(), cell);
            }
        }

        public override void MouseExitCell(MapCell cell)
        {
            base.MouseExitCell(cell);

            if (InteractionManager.Instance.UIInteractionPermitted)
            {
                hoveredCell = null;

                if (ghostBuildingEntity != null)
                {
                    RemoveGhostBuilding();
                }
            }
        }

        /// <summary>
        /// Combines the building's constraint check with a collision test and rewrites the feedback
        /// lines to match. cellsValidity[i][j] covers the footprint, with i as the x offset and j
        /// as the y offset from pos. A cell that collides or is held for interaction turns both its
        /// entry and the overall result false. As a side effect it overwrites entitiesToOverride,
        /// which StartSite later relies on.
        /// </summary>
        bool IsPositionValid(LevelMap levelMap, MapEntity buildingEntity, Vector2I pos, out bool[][] cellsValidity)
        {
            List<string> feedbackConstraints;
            bool isValid = BuildingUtility.ManageConstraints(buildingEntity.GetComponent<Building.Building>(), levelMap, pos, out cellsValidity, false, out feedbackConstraints);

            bool[][] cellMask;
            // The collision test runs on ghostBuildingEntity, the same object InstantiateEntity
            // passes as buildingEntity.
            MapUtility.GetCollidingEntities(levelMap, ghostBuildingEntity, pos.x, pos.y, out cellMask, out entitiesToOverride, true);
            for (int i = 0; i < cellMask.Length; i++)
            {
                for (int j = 0; j < cellMask[i].Length; j++)
                {
                    MapCell cell = levelMap.GetCell(pos.x + i, pos.y + j);
                    if (cellMask[i][j] || cell.IsHoldForInteraction)
                    {
                        isValid = cellsValidity[i][j] = false;
                        // Added once per blocked cell, so the list can hold this key several times
                        // before CleanFeedback runs.
                        feedbackConstraints.Add("BlockingObject");
                    }
                }
            }

            BuildingUtility.CleanFeedback(feedbackConstraints);

            // Old lines go first so the container shows only the constraints of this position.
            Utility.RemoveAllChildren(feedbackContainer);

            //display constraint feedback lines
            foreach (string feedbackKey in feedbackConstraints)
            {
                LocalizedUIText textLine = Instantiate(feedbackLinePrefab, feedbackContainer.transform, false);
                textLine.Key = feedbackKey;
            }

            return isValid;
        }

        /// <summary>
        /// Rebuilds the ghost from scratch. It clones the prefab, turns it to the allowed
        /// orientation and centres its footprint on cell. If the footprint fits on the map, the
        /// ghost is added with its markers and feedback; otherwise it is discarded and
        /// positionValid is false.
        /// </summary>
        void InstantiateEntity(MapEntity entityPrefab, MapCell cell)
        {
            LevelMap levelMap = Village.Instance.levelMap;

            int orientation = rotation;
            if (ghostBuildingEntity != null)
            {
                RemoveGhostBuilding();
            }
            ghostBuildingEntity = Instantiate(entityPrefab);
            // The prefab must carry a Building component, since it is read here before the type
            // check below; the clone keeps a link to its source prefab.
            ghostBuildingEntity.GetComponent<Building.Building>().prefab = entityPrefab.GetComponent<Building.Building>();
            // Drops the "(Clone)" suffix Unity adds to instantiated objects.
            ghostBuildingEntity.name = entityPrefab.name;

            if (ghostBuildingEntity is Building.Building)
            {
                // NONE forces 0 and SW_SE keeps only the parity, e.g. rotation 3 becomes 1; any
                // other value keeps rotation unchanged.
                switch ((ghostBuildingEntity as Building.Building).allowedRotation)
                {
                    case Building.Building.AllowedRotation.NONE:
                        orientation = 0;
                        break;
                    case Building.Building.AllowedRotation.SW_SE:
                        orientation = orientation % 2;
                        break;
                }

                (ghostBuildingEntity as Building.Building).orientation = orientation;
                // The orientation is applied as that many single RotateBuilding steps on the fresh
                // clone.
                for (int i = 0; i < orientation; i++)
                {
                    MapUtility.RotateBuilding((Building.Building)ghostBuildingEntity);
                }
                (ghostBuildingEntity as Building.Building).UpdateFloorCount();
            }

            // Stays false if the footprint falls off the map, in which case the clone is dropped
            // at the end.
            bool ghostBuildingInstantiated = false;
            //calcul offset en fct rotation
            int offsetWithRotationX = orientation == 1 ? 1 : 0;
            int offsetWithRotationY = orientation == 2 ? 1 : 0;

            // Integer division centres the footprint on the cell. Example: width 3 and height 2 at
            // cell (10,10) give (9,9) for orientation 0, (9,9) for orientation 1 since (3-1)/2 is
            // 1, and (9,10) for orientation 2 since (2-1)/2 is 0.
            Vector2I posOnMap = new Vector2I(
                cell.I - (ghostBuildingEntity.physicsModel.Width - offsetWithRotationX) / 2,
                cell.J - (ghostBuildingEntity.physicsModel.Height - offsetWithRotationY) / 2);

            // The whole footprint must lie inside the map; levelMap.size bounds both axes.
            if (posOnMap.x >= 0 && posOnMap.y >= 0
                && posOnMap.x + ghostBuildingEntity.physicsModel.Width <= levelMap.size
                && posOnMap.y + ghostBuildingEntity.physicsModel.Height <= levelMap.size)
            {
                // The ghost is marked as such and its renderer initialised before the validity
                // check and AddEntity.
                ghostBuildingEntity.ghost = true;
                MapEntityRenderer mapEntityRenderer = ghostBuildingEntity.GetComponent<MapEntityRenderer>();
                mapEntityRenderer.OnInit();

                bool[][] cellsValidity;
                positionValid = IsPositionValid(levelMap, ghostBuildingEntity, posOnMap, out cellsValidity);

                // Added after the check, so the new ghost is not yet on the map when collisions
                // are collected.
                levelMap.AddEntity(ghostBuildingEntity, posOnMap.x, posOnMap.y);
                ghostBuildingInstantiated = true;

                ghostBuildingEntity.GetComponent<MapEntityRenderer>().SetSpecialMaterial(GameConstants.Instance.ghostBuildingMaterial, levelMap);

                for (int i = 0; i < cellsValidity.Length; i++)
                {
                    bool[] widthCellValidity = cellsValidity[i];
                    for (int j = 0; j < widthCellValidity.Length; j++)
                    {
                        // Uses positionOnMap, read after AddEntity, as the footprint origin for
                        // each marker.
                        Vector2I cellPos = new Vector2I(ghostBuildingEntity.positionOnMap.x + i, ghostBuildingEntity.positionOnMap.y + j);

                        MapEntity entity = Instantiate(widthCellValidity[j] ? validBuildingCellEntityPrefab : invalidBuildingCellEntityPrefab);
                        feedbackEntities.Add(entity);
                        levelMap.AddEntity(entity, cellPos.x, cellPos.y);
                    }
                }

                // Marks the fishing zone: an offset inside the square of side 2r+1 is kept when
                // i*i + j*j <= r*r. With a radius of 2, (2,0) and (1,1) pass, but (2,1), at 5,
                // does not.
                FishingBuilding fishingBuilding = ghostBuildingEntity.GetComponent<FishingBuilding>();
                if (fishingBuilding != null)
                {
                    Vector2I centerPosition = MapUtility.GetCenterPosition(ghostBuildingEntity);

                    for (int i = -(int)fishingBuilding.areaRadius; i <= (int)fishingBuilding.areaRadius; i++)
                    {
                        for (int j = -(int)fishingBuilding.areaRadius; j <= (int)fishingBuilding.areaRadius; j++)
                        {
                            if (i*i + j*j <= fishingBuilding.areaRadius* fishingBuilding.areaRadius)
                            {
                                Vector2I pos = new Vector2I(centerPosition.x + i, centerPosition.y + j);
                                // A zone cell must be on the map and outside the ghost's own
                                // footprint, must have water height above 0 at altitude 0, and
                                // must hold no Building.
                                if (levelMap.IsValidPosition(pos) &&
                                    !MapUtility.IsInMapEntityArea(ghostBuildingEntity, pos) &&
                                    MapUtility.GetWaterHeight(pos, levelMap) > 0 &&
                                    MapUtility.GetWaterAltitude(pos, levelMap) == 0 &&
                                    levelMap.GetEntityComponentAtPos<Jalmeria.Building.Building>(pos, null) == null)
                                {
                                    MapEntity entity = Instantiate(fishingZoneEntityPrefab);
                                    feedbackEntities.Add(entity);
                                    levelMap.AddEntity(entity, pos.x, pos.y);
                                }
                            }
                        }
                    }
                }
            } else
            {
                // The footprint is off the map, so the ghost is never added and a click will flash
                // the feedback instead of building.
                positionValid = false;        
            }

            if (!ghostBuildingInstantiated)
            {
                RemoveGhostBuilding();
            }
        }

        /// <summary>
        /// No-op without a ghost. Markers are removed before the ghost, and positionValid is reset
        /// so a later click cannot build from a stale result.
        /// </summary>
        public void RemoveGhostBuilding()
        {
            if (ghostBuildingEntity != null)
            {
                RemoveFeedbackEntities();
                Village.Instance.levelMap.RemoveEntity(ghostBuildingEntity);
                ghostBuildingEntity = null;
                positionValid = false;
            }
        }

        /// <summary>
        /// Takes every marker and zone entity off the map and empties the list for the next
        /// preview.
        /// </summary>
        void RemoveFeedbackEntities()
        {
            foreach (MapEntity entity in feedbackEntities)
            {
                Village.Instance.levelMap.RemoveEntity(entity);
            }
            feedbackEntities.Clear();
        }

        public void Unplace()
        {
            RemoveGhostBuilding();
        }

        /// <summary>
        /// Rebuilds the ghost one quarter turn further and plays the rotate sound, but only while a
        /// cell is hovered and a ghost exists.
        /// </summary>
        void RotateGhostBuilding(float value)
        {
            if (hoveredCell != null && ghostBuildingEntity != null)
            {
                // A positive value steps back, since adding 3 is minus 1 modulo 4; any other value
                // steps forward. Example: rotation 3 with value -1 gives 0, and rotation 0 with
                // value 1 gives 3.
                rotation = (rotation + (value > 0 ? 3 : 1)) % 4;
                RemoveGhostBuilding();
                InstantiateEntity((buildTabContent.SelectedBuilding.GetComponent<MapEntity>()), hoveredCell);
                FMODUnity.RuntimeManager.PlayOneShot(rotateBuildingSound);
            }
        }

        /// <summary>
        /// Turns the current ghost into a real building at its position; without a ghost it does
        /// nothing beyond ClearOverlappingEntities. A null consumeItemInfos means no items fly and
        /// the building starts fully built; otherwise construction starts at zero spent time.
        /// </summary>
        public void StartSite(List<ConsumeItemInfo> consumeItemInfos)
        {
            ClearOverlappingEntities();

            if (ghostBuildingEntity != null)
            {
                LevelMap levelMap = Village.Instance.levelMap;

                //instantiate new entity to build
                buildingBeingPlaced = MapUtility.InstantiateMapEntity(ghostBuildingEntity, levelMap);
                // The markers go now; the ghost stays until its fade-out below.
                RemoveFeedbackEntities();
                
                //make items fly
                if (consumeItemInfos != null)
                {
                    Utility.MakeReqItemsFly(buildingBeingPlaced, consumeItemInfos);
                }

                //Ui feedback
                UIOnMapManager.Instance.CreateDamagedBuildingUIOnMap(buildingBeingPlaced as Building.Building);


                // Cells are stored row by row at index Width * j + i, so in a 3-wide footprint the
                // offset (2,1) lands at 5.
                MapCell[] cells = new MapCell[buildingBeingPlaced.physicsModel.Width * buildingBeingPlaced.physicsModel.Height];
                List<ItemOnMap> itemsOnMap = new List<ItemOnMap>();
                for (int i = 0; i < buildingBeingPlaced.physicsModel.Width; i++)
                {
                    for (int j = 0; j < buildingBeingPlaced.physicsModel.Height; j++)
                    {
                        Vector2I cellPos = new Vector2I(i + buildingBeingPlaced.positionOnMap.x, j + buildingBeingPlaced.positionOnMap.y);
                        cells[buildingBeingPlaced.physicsModel.Width * j + i] = levelMap.GetCell(cellPos);

                        List<ItemOnMap> itemsInCell = levelMap.GetEntityComponentsAtPos<ItemOnMap>(cellPos);
                        foreach (ItemOnMap item in itemsInCell)
                        {
                            // Items currently in use are left in place; the rest are collected to
                            // be moved out of the footprint.
                            if (!item.currentlyInUse)
                            {
                                itemsOnMap.Add(item);
                            }
                        }
                    }
                }

                //make items on cells spread aroud the building center
                Village.Instance.AddItemsNearPosition(itemsOnMap, MapUtility.GetCenterPosition(buildingBeingPlaced), 0, false);

                // These are the collisions recorded by the last IsPositionValid call, which ran
                // for the ghost's current position.
                foreach (MapEntity mapEntity in entitiesToOverride)
                {
                    levelMap.RemoveEntity(mapEntity);
                }

                List<string> feedbackConstraints;
                // Same constraint call as the preview, but with the flag true and without the
                // per-cell grid.
                BuildingUtility.ManageConstraints(buildingBeingPlaced.GetComponent<Building.Building>(), levelMap, buildingBeingPlaced.positionOnMap, true, out feedbackConstraints);

                //remove blueprint ghost building
                MapUtility.RemoveMapEntityWithFadeOut(ghostBuildingEntity, levelMap, true, 0.5f);
                // Cleared so later RemoveGhostBuilding calls do not touch the ghost that is fading
                // out.
                ghostBuildingEntity = null;

                Building.Building buildingComponent = buildingBeingPlaced.GetComponent<Building.Building>();
                // Example: with consumeItemInfos null and requiredBuildTime 10, spentBuildTime
                // starts at 10; with items it starts at 0.
                buildingComponent.spentBuildTime = consumeItemInfos != null ? 0 : buildingComponent.requiredBuildTime;
                buildingComponent.UpdateDisplayedElements();
                buildingBeingPlaced.GetComponent<MapEntityRenderer>().SetSpecialMaterial(GameConstants.Instance.defaultEntityMaterial, levelMap);
                buildingBeingPlaced.ghost = false;

                //add building to map with small animation
                MapUtility.AddMapEntityWithFadeIn(buildingBeingPlaced, levelMap, buildingBeingPlaced.positionOnMap);

                // Notifies the build tab with the new building.
                buildTabContent.OnBuildingPlaced(buildingBeingPlaced as Building.Building);

                //remove snow
                for (int i = 0; i < buildingBeingPlaced.physicsModel.Width; i++)
                {
                    for (int j = 0; j < buildingBeingPlaced.physicsModel.Height; j++)
                    {
                        Vector2I snowPos = new Vector2I(buildingBeingPlaced.positionOnMap.x + i, buildingBeingPlaced.positionOnMap.y + j);
                        WaterRenderer waterRenderer = levelMap.GetEntityComponentAtPos<WaterRenderer>(snowPos);
                        // Only snowy water renderers under the footprint are changed and
                        // re-rendered.
                        if (waterRenderer != null && waterRenderer.snowy)
                        {
                            waterRenderer.snowy = false;
                            waterRenderer.UpdateRenderer(levelMap);
                        }
                    }
                }

                // Raised only when something has subscribed, since invoking a null delegate
                // throws.
                if (Village.Instance.onBuildingConstructionStarted != null)
                {
                    Village.Instance.onBuildingConstructionStarted(buildingComponent);
                }
            }
        }

        /// <summary>
        /// Each press of the RotateBuilding key passes -1, so it always steps the rotation forward
        /// by one.
        /// </summary>
        void Update()
        {
            if (RebindableInput.GetKeyDown("RotateBuilding"))
            {
                RotateGhostBuilding(-1);
            }
        }

        /// <summary>
        /// Holds a building's cells with IsHoldForInteraction, which IsPositionValid treats as
        /// blocked. TakeOffMap takes the building off the map; PutBackOnMap puts it back as a
        /// non-ghost with spentBuildTime 0.
        /// </summary>
        class InteractionHandler
        {
            MapCell[] cells;
            MapEntity buildingEntity;

            public InteractionHandler(MapCell[] cells, MapEntity buildingEntity, List<ConsumeItemInfo> consumeItemInfos)
            {
                this.cells = cells;
                this.buildingEntity = buildingEntity;
            }

            /// <summary>
            /// Clears the hold on every stored cell, so IsPositionValid no longer blocks them for
            /// that reason.
            /// </summary>
            public void ReleaseInteraction()
            {
                for (int i = 0; i < cells.Length; i++)
                {
                    cells[i].IsHoldForInteraction = false;
                }
            }

            public void HoldInteraction()
            {
                for (int i = 0; i < cells.Length; i++)
                {
                    cells[i].IsHoldForInteraction = true;
                }
            }

            public void TakeOffMap()
            {
                // Takes the stored entity off the map; PutBackOnMap later re-adds the same
                // instance.
                Village.Instance.levelMap.RemoveEntity(buildingEntity, false);
            }

            public void PutBackOnMap()
            {
                LevelMap levelMap = Village.Instance.levelMap;

                Building.Building buildingComponent = buildingEntity.GetComponent<Building.Building>();
                buildingComponent.spentBuildTime = 0;
                buildingComponent.UpdateDisplayedElements();
                buildingEntity.GetComponent<MapEntityRenderer>().SetSpecialMaterial(GameConstants.Instance.defaultEntityMaterial, levelMap);
                buildingEntity.ghost = false;
                levelMap.AddEntity(buildingEntity, false, true);
            }
        }
    }
}
