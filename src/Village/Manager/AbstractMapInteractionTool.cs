/*
 * Base Unity component for map tools that handle pointer input on map cells and show details of
 * what the cursor is over. Entering a cell records it and, when element colliders are disabled,
 * fades overlapping entities from higher cell lines; leaving the cell restores them. The Default
 * helpers form a hover-then-click sequence. DefaultMouseEnterAction picks one entity kind and
 * stores it in selectedEntityType and selectedEntity, which DefaultMouseDownAction and
 * DefaultMouseExitAction then read. OnChangesMadeOnHoveredCell replays exit and enter to refresh
 * that state.
 */
using FMODUnity;
using Jalmeria.Audio;
using Jalmeria.Building;
using Jalmeria.Map;
using Jalmeria.Map.Renderer;
using Jalmeria.Recipe;
using Jalmeria.UI;
using Jalmeria.UI.Tab;
using Jalmeria.UI.Tab.Content;
using Jalmeria.UI.VillagerUI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalmeria.Village.Manager
{
	public abstract class AbstractMapInteractionTool : MonoBehaviour, MapInteractionTool, LevelMapListener
	{
		/// <summary>
		/// Kind of thing currently hovered. With None, a click can only clear the detail panel.
		/// </summary>
		private enum SelectedEntityType { Harvestable, Recyclable, Building, Item, SpecialActionEntity, Seed, None}

		private bool dragAuthorized;
		public bool interactWithCellSurfaceOnly;
		protected bool canDrag;

		public TabSelector tabSelector;
		public HarvestTooltip harvestTooltip;
		public ItemDetails itemDetails;
		public SpecialActionEntityDetails specialActionEntityDetails;
		public BuildingDetails buildingDetails;
		public HandSownSeedDetails handSownSeedDetails;

		/// <summary>
		/// Entities faded by MouseEnterCell, kept so that ClearOverlappingEntities can restore
		/// their alpha.
		/// </summary>
		private List<MapEntity> overlappingEntities;
		private MapCell lastEnteredCell;

		private SelectedEntityType selectedEntityType;
		/// <summary>
		/// Marked entity for the Building, Item, SpecialActionEntity and Seed kinds. Harvestables
		/// and recyclables go through harvestTooltip instead.
		/// </summary>
		private GameObject selectedEntity;

		public AbstractMapInteractionTool(bool dragAuthorized, bool interactWithCellSurfaceOnly)
		{
			this.dragAuthorized = dragAuthorized;
			this.interactWithCellSurfaceOnly = interactWithCellSurfaceOnly;
		}

		private void Awake()
		{
			// MouseEnterCell and ClearOverlappingEntities assume this list already exists.
			overlappingEntities = new List<MapEntity>();
		}

		public bool GetInteractWithCellSurfaceOnly()
		{
			return interactWithCellSurfaceOnly;
		}

		public virtual void MouseDownOnCell(MapCell cell, PointerEventData.InputButton button)
		{
			// Dragging is allowed only for tools built with dragAuthorized, and never with the
			// left button.
			canDrag = dragAuthorized && button != PointerEventData.InputButton.Left;
		}

		public virtual void MouseDragOnCell(MapCell cell, Vector2 delta)
		{
			if (canDrag)
			{
			}
		}

		public virtual void MouseEnterCell(MapCell cell)
		{
			lastEnteredCell = cell;
			// The overlap test uses a circle at the cell's centre whose radius is the width of the
			// cell collider. Only elements whose parent cell has a greater line index than this
			// cell are faded to 0.25 alpha, and each entity is listed once.
			if (Village.Instance.levelMap.DisableElementColliders)
			{
				Bounds cellCenterBounds = cell.GetComponent<PolygonCollider2D>().bounds;
				Collider2D[] overlaps = Physics2D.OverlapCircleAll(cellCenterBounds.center, cellCenterBounds.size.x);
				int cellLineIndex = cell.GetCellLineIndex();
				foreach (Collider2D overlap in overlaps)
				{
					CellElement overlappingCellElement = overlap.GetComponentInParent<CellElement>();
					if (overlappingCellElement != null && overlappingCellElement.GetComponentInParent<MapCell>().GetCellLineIndex() > cellLineIndex
						&& !overlappingEntities.Contains(overlappingCellElement.MapEntity))
					{
						overlappingEntities.Add(overlappingCellElement.MapEntity);
					}
				}
				foreach (MapEntity mapEntity in overlappingEntities)
				{
					mapEntity.GetComponent<MapEntityRenderer>().Alpha = 0.25f;
				}
			}
		}

		public virtual void MouseExitCell(MapCell cell)
		{
			ClearOverlappingEntities();
		}

		public virtual void MouseUpOnCell(MapCell cell, PointerEventData.InputButton button)
		{
		}

		/// <summary>
		/// A negative value selects the next villager and any other value the previous one, only
		/// while UI interaction is permitted.
		/// </summary>
		public virtual void OnMouseWheel(float value)
		{
			if (InteractionManager.Instance.UIInteractionPermitted)
			{
				if (value < 0)
				{
					VillagerSelector.Instance.SelectNext();
				}
				else
				{
					VillagerSelector.Instance.SelectPrevious();
				}
			}
		}

		public virtual void SetSelected(bool selected)
		{
		}

		protected void DefaultMouseEnterAction(MapCell cell)
		{
			// Kinds are checked in a fixed priority: recyclable, harvestable, special action
			// entity, building, hand-sown seed, then item on map. The first hit sets the type, and
			// the remaining kinds are not checked.
			var recyclable = HarvestUtil.FindRecyclableEntity(cell.Position);
			if (recyclable != null)
			{
				// A recyclable with no selected villager counts as nothing found.
				if (VillagerSelector.Instance.SelectedVillager != null)
				{
					harvestTooltip.SetData(recyclable);
					selectedEntityType = SelectedEntityType.Recyclable;
				}
				else
				{
					selectedEntityType = SelectedEntityType.None;
				}
			}
			else
			{
				var harvestable = HarvestUtil.FindHarvestableEntity(cell.Position, HarvestUtil.allowSoilLayerHarvest);
				if (harvestable != null)
				{
					harvestTooltip.SetData(harvestable);
					selectedEntityType = SelectedEntityType.Harvestable;
				}
				else
				{
					var specialActionEntity = Village.Instance.levelMap.GetEntityComponentAtPos<SpecialActionEntity>(cell.Position);
					if (specialActionEntity != null)
					{
						selectedEntityType = SelectedEntityType.SpecialActionEntity;
						SetEntitySelected(specialActionEntity.gameObject, true);
					}
					else
					{
						var buildings = Village.Instance.levelMap.GetEntityComponentsAtPos<Building.Building>(cell.Position);
						if (buildings.Count > 0)
						{
							selectedEntityType = SelectedEntityType.Building;
							// When several buildings share the cell, the one physically on it is
							// preferred.
							SetEntitySelected(GetPrioritarilySelectedBuilding(buildings, cell.Position).gameObject, true);
						}
						else
						{
							var seed = Village.Instance.levelMap.GetEntityComponentAtPos<HandSownSeed>(cell.Position);
							if (seed != null)
							{
								selectedEntityType = SelectedEntityType.Seed;
								SetEntitySelected(seed.gameObject, true);
							}
							else
							{
								var itemOnMap = Village.Instance.levelMap.GetEntityComponentAtPos<ItemOnMap>(cell.Position);
								if (itemOnMap != null)
								{
									selectedEntityType = SelectedEntityType.Item;
									SetEntitySelected(itemOnMap.gameObject, true);
								}
								else
								{
									selectedEntityType = SelectedEntityType.None;
								}
							}
						}
					}
				}
			}
			// The hover sound plays only when something was found.
			if (selectedEntityType != SelectedEntityType.None)
			{
				RuntimeManager.PlayOneShot(AudioManager.Instance.elementHoveredSound);
			}
		}

		/// <summary>
		/// Acts on whatever DefaultMouseEnterAction last found, so it needs an earlier enter on the
		/// same cell.
		/// </summary>
		protected void DefaultMouseDownAction(MapCell cell, PointerEventData.InputButton button)
		{
			switch (selectedEntityType)
			{
				case SelectedEntityType.Harvestable:
				case SelectedEntityType.Recyclable:
					switch (button)
					{
						case PointerEventData.InputButton.Left:
							harvestTooltip.UpdateInfo();
							harvestTooltip.HarvestIfPossible();
							break;
						case PointerEventData.InputButton.Right:
							if (selectedEntityType == SelectedEntityType.Harvestable)
							{
								// The detail panel searches the cell again rather than reusing the
								// tooltip's data.
								harvestTooltip.harvestDetailsPanel.SetData(HarvestUtil.FindHarvestableEntity(cell.Position, HarvestUtil.allowSoilLayerHarvest));
							}
							else
							{
								harvestTooltip.harvestDetailsPanel.SetData(HarvestUtil.FindRecyclableEntity(cell.Position));
							}
							tabSelector.ShowAlternativeContent(harvestTooltip.harvestDetailsPanel);
							harvestTooltip.PreventAppearance();
							break;
						default:
							break;
					}
					break;
				case SelectedEntityType.Item:
					// The item may have been destroyed since the hover; in that case the type
					// falls back to None.
					if (selectedEntity != null)
					{
						itemDetails.SetData(selectedEntity.GetComponent<ItemOnMap>());
						tabSelector.ShowAlternativeContent(itemDetails);
					}
					else
					{
						selectedEntityType = SelectedEntityType.None;
					}
					break;
				case SelectedEntityType.SpecialActionEntity:
					specialActionEntityDetails.SetData(selectedEntity.GetComponent<SpecialActionEntity>());
					tabSelector.ShowAlternativeContent(specialActionEntityDetails);
					break;
				case SelectedEntityType.Building:
					buildingDetails.SetData(selectedEntity.GetComponent<Building.Building>());
					tabSelector.ShowAlternativeContent(buildingDetails);
					break;
				case SelectedEntityType.Seed:
					handSownSeedDetails.SetData(selectedEntity.GetComponent<HandSownSeed>());
					tabSelector.ShowAlternativeContent(handSownSeedDetails);
					break;
				case SelectedEntityType.None:
					// A right-click on nothing unmarks the previous entity, closes the alternative
					// content and clears the selected tab.
					if (button == PointerEventData.InputButton.Right)
					{
						SetEntitySelected(selectedEntity, false);
						tabSelector.HideAlternativeContent();
						tabSelector.SelectedTabItem = null;
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Only undoes the visual state; selectedEntityType keeps its value until the next enter.
		/// </summary>
		protected void DefaultMouseExitAction(MapCell cell)
		{
			switch (selectedEntityType)
			{
				case SelectedEntityType.Harvestable:
				case SelectedEntityType.Recyclable:
					harvestTooltip.PreventAppearance();
					break;
				case SelectedEntityType.Building:
				case SelectedEntityType.Item:
				case SelectedEntityType.SpecialActionEntity:
				case SelectedEntityType.Seed:
					SetEntitySelected(selectedEntity, false);
					break;
				default:
					break;
			}
		}

		protected void ClearOverlappingEntities()
		{
			// Entities destroyed while faded compare equal to null in Unity and are skipped, but
			// the list is still emptied.
			foreach (MapEntity overlappingEntity in overlappingEntities)
			{
				if (overlappingEntity != null)
				{
					overlappingEntity.GetComponent<MapEntityRenderer>().Alpha = 1f;
				}
			}
			overlappingEntities.Clear();
		}

		/// <summary>
		/// Calls the virtual exit and enter methods, so overrides in derived tools also rerun. Does
		/// nothing before any cell has been entered.
		/// </summary>
		public void OnChangesMadeOnHoveredCell()
		{
			if (lastEnteredCell != null)
			{
				MouseExitCell(lastEnteredCell);
				MouseEnterCell(lastEnteredCell);
			}
		}


		/// <summary>
		/// Null entities are ignored. Selecting stores the entity and applies the marked material,
		/// and deselecting clears selectedEntity and restores the default material.
		/// </summary>
		private void SetEntitySelected(GameObject entity, bool selected)
		{
			if (entity != null)
			{
				selectedEntity = selected ? entity : null;
				entity.GetComponent<MapEntityRenderer>().SetSpecialMaterial(selected ? GameConstants.Instance.markedEntityMaterial : GameConstants.Instance.defaultEntityMaterial,
					Village.Instance.levelMap);
			}
		}

		/// <summary>
		/// Returns the first building that physically occupies the centre or terrain at the
		/// position, otherwise the first in the list. Callers must pass a non-empty list.
		/// </summary>
		private Building.Building GetPrioritarilySelectedBuilding(List<Building.Building> buildings, Vector2I position)
		{
			foreach (Building.Building building in buildings)
			{
				if (MapUtility.PhysicallyOccupiesCenter(building, position) || MapUtility.PhysicallyOccupiesTerrain(building, position))
				{
					return building;
				}
			}
			return buildings[0];
		}
	}
}
