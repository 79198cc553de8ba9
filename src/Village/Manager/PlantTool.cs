/*
 * Lets the player place a plant or soil layer chosen in the plant tab onto a map cell. Hovering a
 * cell with a selection spawns a ghost copy drawn with the ghost material, plus a valid or invalid
 * marker entity, and for soil shows the predicted water depth; leaving the cell removes them. A
 * left click on a valid cell asks the tab to plant, and PlacePlantOnMap turns the current ghost
 * into a real entity through InteractionHandler, which spends items, re-adds the entity and, for
 * soil, clears the cell first. Without a selection, mouse events go to the base class default
 * actions.
 */
using DG.Tweening;
using Jalmeria.Localization;
using Jalmeria.Map;
using Jalmeria.Map.Plant;
using Jalmeria.Map.Renderer;
using Jalmeria.Recipe;
using Jalmeria.UI;
using Jalmeria.UI.Tab;
using Jalmeria.UI.Tab.Content;
using Jalmeria.UI.Tooltip;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Jalmeria.Village.Manager
{
    public class PlantTool : AbstractMapInteractionTool
    {
        public PlantTabContent plantTabContent;
        public MapEntity validCellEntityPrefab;
        public MapEntity invalidCellEntityPrefab;
        /// <summary>
        /// Invoked by PlacePlantOnMap with the entity just made real; the call is guarded by a null
        /// check, so placement works with no listener.
        /// </summary>
        public OnPlant onPlant;
        /// <summary>
        /// Preview copy of the selected prefab currently on the map, null when nothing is
        /// previewed; set by InstantiateEntity, cleared by RemoveGhostPlant or handed over in
        /// PlacePlantOnMap.
        /// </summary>
        private MapEntity ghostPlantEntity;
        /// <summary>
        /// Marker entity on the same cell as the ghost, taken from validCellEntityPrefab or
        /// invalidCellEntityPrefab according to positionValid.
        /// </summary>
        private MapEntity feedbackEntity;
        /// <summary>
        /// Result of the last validity check for the ghost's cell; reset to false whenever the
        /// ghost is removed, so a left click with no ghost does nothing.
        /// </summary>
        private bool positionValid;
        private MapEntity plantBeingPlaced;

        public delegate void OnPlant(MapEntity placedEntity);

        public PlantTool() : base(true, false)
        {

        }
        public bool IsPositionValid()
        {
            return this.positionValid;
        }
        /// <summary>
        /// Clicks are ignored unless UI interaction is permitted; with a selection, left places and
        /// right cancels, otherwise the base default action handles the click.
        /// </summary>
        public override void MouseDownOnCell(MapCell cell, PointerEventData.InputButton button)
        {
            base.MouseDownOnCell(cell, button);
            if (InteractionManager.Instance.UIInteractionPermitted)
            {
                if (plantTabContent.GetSelectedPlantEntityToGrow() != null)
                {
                    switch (button)
                    {
                        case PointerEventData.InputButton.Left:
                            // positionValid comes from the last MouseEnterCell, so an invalid
                            // preview blocks planting on that cell.
                            if (this.positionValid)
                            {
                                if (plantTabContent.TryPlant(cell, true))
                                {
                                    // After a successful plant the hover is replayed on the same
                                    // cell, so a new ghost and marker are built and validity is
                                    // checked against the updated cell.
                                    this.MouseEnterCell(cell);
                                }
                            }
                            break;
                        case PointerEventData.InputButton.Right:
                            // Right click drops the preview and clears the tab's selected recipe
                            // button.
                            this.RemoveGhostPlant();
                            this.plantTabContent.SetSelectedRecipeButton(null);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    this.DefaultMouseDownAction(cell, button);
                }
            }
        }

        public override void MouseEnterCell(MapCell cell)
        {
            base.MouseEnterCell(cell);
            if (InteractionManager.Instance.UIInteractionPermitted)
            {
                if (plantTabContent.GetSelectedPlantEntityToGrow() != null)
                {
                    plantTabContent.CanPlant(false, cell);
                    this.InstantiateEntity(plantTabContent.GetSelectedPlantEntityToGrow(), cell);

                    // Soil prefabs also get an info line: a river cell forbids soil, otherwise the
                    // remaining water depth is predicted.
                    if (plantTabContent.GetSelectedPlantEntityToGrow().GetComponent<SoilLayer>() != null)
                    {
                        plantTabContent.placeSoilInfoText.gameObject.SetActive(true);
                        if (Jalmeria.Map.MapUtility.IsRiver(cell.Position, Village.Instance.levelMap))
                        {
                            plantTabContent.placeSoilInfoText.text = Localization.LocalizationManager.Instance.GetTranslation("CantPlaceSoilInARiver");
                        }
                        else
                        {
                            // Depth after placing is the water height minus 15, floored at 0:
                            // water height 20 gives 5, water height 10 gives 0.
                            plantTabContent.placeSoilInfoText.text = Localization.LocalizationManager.Instance.GetTranslation("DepthAfterPlacing").Replace("%depth%",
                                Mathf.Max(0, Jalmeria.Map.MapUtility.GetWaterHeight(cell.Position, Village.Instance.levelMap) - 15).ToString());
                        }
                    }
                }
                else
                {
                    DefaultMouseEnterAction(cell);
                    // The removal hint appears only when the selected group has no recipe list,
                    // the cell has a SoilLayer and there is no water on it.
                    if (plantTabContent.GetSelectedPlantGroupButton().plantRecipeList == null &&
                        Village.Instance.levelMap.GetEntityComponentAtPos<SoilLayer>(cell.Position) != null &&
                        Jalmeria.Map.MapUtility.GetWaterHeight(cell.Position, Village.Instance.levelMap) == 0)
                    {
                        plantTabContent.removeSoilInfoText.gameObject.SetActive(true);
                        if (Jalmeria.Map.MapUtility.HasRiverNeighbour(cell.Position, Village.Instance.levelMap))
                        {
                            plantTabContent.removeSoilInfoText.text = Localization.LocalizationManager.Instance.GetTranslation("CantRemoveSoilNextToRiver");
                        }
                        else
                        {
                            // Depth after removal is 15 minus the cell altitude, floored at 0:
                            // altitude 12 gives 3, altitude 18 gives 0.
                            plantTabContent.removeSoilInfoText.text = Localization.LocalizationManager.Instance.GetTranslation("DepthAfterRemoval").Replace("%depth%",
                                Mathf.Max(0, 15 - cell.Altitude).ToString());
                        }
                    }
                }
            }
        }

        public override void MouseExitCell(MapCell cell)
        {
            base.MouseExitCell(cell);

            if (InteractionManager.Instance.UIInteractionPermitted)
            {
                if (plantTabContent.GetSelectedPlantEntityToGrow() != null)
                {
                    if (this.ghostPlantEntity != null)
                    {
                        RemoveGhostPlant();
                    }
                }
                else
                {
                    DefaultMouseExitAction(cell);
                }
            }

            // Both info lines are hidden on every exit, even when interaction is not permitted, so
            // no hint outlives the hover.
            plantTabContent.placeSoilInfoText.gameObject.SetActive(false);
            plantTabContent.removeSoilInfoText.gameObject.SetActive(false);
        }

        /// <summary>
        /// Decides whether the given entity may be placed at pos; a soil layer is first rejected on
        /// a cell holding any IRecyclable, or any Harvestable that is neither soil nor Terrain.
        /// </summary>
        private bool IsPositionValid(LevelMap levelMap, MapEntity youngPlantEntity, Vector2I pos)
        {
            SoilLayer soilLayer = youngPlantEntity.GetComponent<SoilLayer>();
            int waterHeight = MapUtility.GetWaterHeight(pos, levelMap);
            if (soilLayer != null)
            {
                foreach (MapEntity entity in levelMap.EntitiesByPos[pos.x][pos.y])
                {
                    if ((
                        entity.GetComponent<Harvestable>() != null &&
                        entity.GetComponent<SoilLayer>() == null &&
                        entity.GetComponent<Terrain>() == null)
                        ||
                        entity.GetComponent<IRecyclable>() != null)
                    {
                        return false;
                    }
                }
            }

            // Rejected when the cell is not fertilizable and the entity is not soil; when a
            // non-soil entity meets any water height; when soil meets water height unless the
            // water altitude is 0 and pos is off the border (x and y both between 1 and
            // levelMap.size - 2); when the cell is held for an interaction; or when an entity
            // occupies the cell centre.
            if (!(PlantUtil.IsFertilizable(pos, levelMap) || soilLayer != null)
                || (!(soilLayer == null && waterHeight == 0) &&
                    !(soilLayer != null && (waterHeight == 0 || (MapUtility.GetWaterAltitude(pos, levelMap) == 0 && pos.x > 0 && pos.y > 0 && pos.x < levelMap.size - 1 && pos.y < levelMap.size - 1))))
                || levelMap.GetCell(pos).IsHoldForInteraction
                || MapUtility.GetEntityOccupyingCenter(levelMap, pos) != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the preview: the ghost is flagged, given the current calendar turn and, when it
        /// has a renderer, drawn with the ghost material.
        /// </summary>
        private void InstantiateEntity(MapEntity entityPrefab, MapCell cell)
        {
            LevelMap levelMap = Village.Instance.levelMap;
            Vector2I pos = cell.Position;

            this.ghostPlantEntity = GameObject.Instantiate(entityPrefab);
            this.ghostPlantEntity.name = entityPrefab.name;
            this.ghostPlantEntity.ghost = true;
            this.ghostPlantEntity.InitChangingWithTimes(Village.Instance.levelMap.calendar.turn);
            MapEntityRenderer renderer = this.ghostPlantEntity.GetComponent<MapEntityRenderer>();
            if (renderer != null)
            {
                renderer.OnInit();
                renderer.SetSpecialMaterial(GameConstants.Instance.ghostBuildingMaterial, levelMap);
            }

            // Checked before the ghost is added to the map, so the entity and centre checks see
            // the cell without it.
            this.positionValid = IsPositionValid(levelMap, this.ghostPlantEntity, pos);

            levelMap.AddEntity(this.ghostPlantEntity, pos.x, pos.y);
            this.feedbackEntity = (GameObject.Instantiate(this.positionValid ? validCellEntityPrefab : invalidCellEntityPrefab));
            levelMap.AddEntity(this.feedbackEntity, pos.x, pos.y);
        }

        /// <summary>
        /// Also removes the marker and resets positionValid; does nothing when no ghost exists.
        /// </summary>
        public void RemoveGhostPlant()
        {
            if (this.ghostPlantEntity != null)
            {
                RemoveFeedbackEntity();
                Village.Instance.levelMap.RemoveEntity(this.ghostPlantEntity);
                this.ghostPlantEntity = null;
                this.positionValid = false;
            }
        }

        private void RemoveFeedbackEntity()
        {
            if (this.feedbackEntity != null)
            {
                Village.Instance.levelMap.RemoveEntity(this.feedbackEntity);
            }
        }
        public void Unplace()
        {
            this.RemoveGhostPlant();
        }

        /// <summary>
        /// Does nothing without a ghost. ghostPlantEntity is cleared before anything else, so a
        /// later RemoveGhostPlant cannot delete the entity being placed; only the marker is
        /// removed.
        /// </summary>
        public void PlacePlantOnMap(List<ConsumeItemInfo> consumeItemInfos)
        {
            if (this.ghostPlantEntity != null)
            {
                plantBeingPlaced = this.ghostPlantEntity;
                this.ghostPlantEntity = null;
                RemoveFeedbackEntity();
                LevelMap levelMap = Village.Instance.levelMap;

                InteractionHandler interactionHandler = new InteractionHandler(new MapCell[] { levelMap.GetCell(plantBeingPlaced.positionOnMap) }, plantBeingPlaced, consumeItemInfos, plantTabContent);

                interactionHandler.ConsumeItems();
                // TakeOffMap takes the entity off the map and PutBackOnMap adds it back as a real
                // entity; the order must stay.
                interactionHandler.TakeOffMap();
                interactionHandler.PutBackOnMap();
                if (this.onPlant != null)
                {
                    this.onPlant.Invoke(plantBeingPlaced);
                }
            }
        }

        /// <summary>
        /// Carries one placement's cells, entity, consumed items and tab through ConsumeItems,
        /// TakeOffMap and PutBackOnMap. HoldInteraction and ReleaseInteraction set
        /// IsHoldForInteraction on each cell, a flag IsPositionValid treats as blocking.
        /// </summary>
        private class InteractionHandler
        {
            MapCell[] cells;
            MapEntity plantEntity;
            List<ConsumeItemInfo> consumeItemInfos;
            PlantTabContent plantTabContent;

            public InteractionHandler(MapCell[] cells, MapEntity plantEntity, List<ConsumeItemInfo> consumeItemInfos, PlantTabContent plantTabContent)
            {
                this.cells = cells;
                this.plantEntity = plantEntity;
                this.consumeItemInfos = consumeItemInfos;
                this.plantTabContent = plantTabContent;
            }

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

            /// <summary>
            /// Sends the required items flying toward the entity when consumeItemInfos is given,
            /// notifies village item listeners if any, and always refreshes the tab content.
            /// </summary>
            public void ConsumeItems()
            {
                if (consumeItemInfos != null)
                {
                    Utility.MakeReqItemsFly(plantEntity, consumeItemInfos);
                }
                if (Village.Instance.onVillageItemsChanged != null)
                {
                    Village.Instance.onVillageItemsChanged.Invoke();
                }
                plantTabContent.UpdateContent();
            }

            public void TakeOffMap()
            {
                LevelMap levelMap = Village.Instance.levelMap;
                // Removed with false so the entity object is kept for PutBackOnMap to add back.
                levelMap.RemoveEntity(this.plantEntity, false);
            }

            /// <summary>
            /// Restores the default material, clears the ghost flag and re-adds the entity at its
            /// stored position.
            /// </summary>
            public void PutBackOnMap()
            {
                LevelMap levelMap = Village.Instance.levelMap;

                MapEntityRenderer plantRenderer = plantEntity.GetComponent<MapEntityRenderer>();
                if (plantRenderer != null)
                {
                    plantRenderer.SetSpecialMaterial(GameConstants.Instance.defaultEntityMaterial, levelMap);
                }

                this.plantEntity.ghost = false;
                // Soil replaces what is on the cell: every entity that is not Harvestable,
                // ItemOnMap, IRecyclable, WaterRenderer or Terrain is removed before the layer is
                // added.
                if (this.plantEntity.GetComponent<SoilLayer>() != null)
                {
                    // Targets are collected first so the cell's entity collection is not changed
                    // while being enumerated.
                    List<MapEntity> entitiesToRemove = new List<MapEntity>();
                    foreach (MapEntity entity in levelMap.EntitiesByPos[this.plantEntity.positionOnMap.x][this.plantEntity.positionOnMap.y])
                    {
                        if (entity.GetComponent<Harvestable>() == null &&
                            entity.GetComponent<ItemOnMap>() == null &&
                            entity.GetComponent<IRecyclable>() == null &&
                            entity.GetComponent<WaterRenderer>() == null &&
                            entity.GetComponent<Terrain>() == null)
                        {
                            entitiesToRemove.Add(entity);
                        }
                    }
                    foreach (MapEntity entity in entitiesToRemove)
                    {
                        Village.Instance.levelMap.RemoveEntity(entity, true);
                    }
                    SoilLayer.BeforeAddLayer(this.plantEntity.positionOnMap, Village.Instance.levelMap);
                    levelMap.AddEntity(this.plantEntity, false, true);
                    // Afterwards each entity left on the cell that has a renderer is updated
                    // against the level map.
                    foreach (MapEntity entity in levelMap.EntitiesByPos[this.plantEntity.positionOnMap.x][this.plantEntity.positionOnMap.y])
                    {
                        MapEntityRenderer renderer = entity.GetComponent<MapEntityRenderer>();
                        if (renderer != null)
                        {
                            renderer.UpdateRenderer(levelMap);
                        }
                    }
                    // SoilAdded and SeedPlanted record on the village which kind of placement
                    // happened.
                    Village.Instance.SoilAdded = true;
                }
                else
                {
                    levelMap.AddEntity(this.plantEntity, false, true);
                    Village.Instance.SeedPlanted = true;
                }
            }
        }
    }
}
