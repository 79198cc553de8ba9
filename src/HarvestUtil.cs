/*
 * Carries out a villager's harvest or recycling of a map entity, and finds which entity on a cell
 * can be harvested or recycled. GetRequiredTime scales a base time by skill progress, a matching
 * tool's timeFactor and traits; CheckTimeReq and CheckToolReq apply it to the selected villager.
 * Harvest spends that time before wearing the tool, spawning products and removing the entity.
 * Harvest needs the object to carry a MapEntity and either a Harvestable or an IRecyclable, and
 * SetGraphicFeedback adds or removes outline highlights on an entity's sprites.
 */
using UnityEngine;
using System.Collections.Generic;
using FMODUnity;

using Jalmeria.Attribute;
using Jalmeria.Item;
using Jalmeria.Item.Tool;
using Jalmeria.Map;
using Jalmeria.Map.Plant;
using Jalmeria.Village;
using Jalmeria.Village.Manager;
using Jalmeria.Recipe;
using Jalmeria.UI;
using Jalmeria.UI.VillagerUI;
using Jalmeria.Map.Renderer;
using Jalmeria.Steam;

namespace Jalmeria
{
	public static class HarvestUtil
	{
		/// <summary>
		/// Defaults to true; FindHarvestableEntity reads its own parameter of the same name rather
		/// than this field.
		/// </summary>
		public static bool allowSoilLayerHarvest = true;

		public static int GetRequiredTime(Villager villager, Recipe.SkillRequirement skillReq, int reqTime, bool isRecycling)
		{
			float timeFactor = 1f;
			// The tool factor is used only when the skill requires a tool category and the
			// equipped tool has exactly that category; otherwise it stays 1.
			if (skillReq.skill != null && skillReq.skill.requireTool != null)
			{
				if (villager.EquippedTool != null && villager.EquippedTool.item.GetComponent<Jalmeria.Item.Tool.Tool>().category == skillReq.skill.requireTool)
					timeFactor = villager.EquippedTool.item.GetComponent<Jalmeria.Item.Tool.Tool>().timeFactor;
			}

			int requiredTime = reqTime.GetRequiredTime(villager.GetProgress(skillReq.skill), timeFactor);

			// Halves the time, rounding up, when a pickaxe skill meets the GoodPickaxe trait or
			// recycling meets the Recuperator trait; for example 5 becomes Mathf.CeilToInt(2.5) =
			// 3.
			if ((skillReq.skill != null && skillReq.skill.requireTool == GameConstants.Instance.pickaxeToolCateg && villager.HasTrait(Villager.Trait.GoodPickaxe)) || (isRecycling && villager.HasTrait(Villager.Trait.Recuperator)))
			{
				requiredTime = Mathf.CeilToInt(requiredTime / 2f);
			}
			return requiredTime;
		}

		/// <summary>
		/// Returns true when the selected villager's actionTime falls short of the time
		/// GetRequiredTime computes, so true means the requirement is not met.
		/// </summary>
		public static bool CheckTimeReq(Recipe.SkillRequirement skillReq, int reqTime, bool isRecycling)
		{
			return VillagerSelector.Instance.SelectedVillager.actionTime < HarvestUtil.GetRequiredTime(VillagerSelector.Instance.SelectedVillager, skillReq, reqTime, isRecycling);
		}

		/// <summary>
		/// Returns true when the skill needs a tool and the selected villager has none equipped or
		/// one of another category; as with CheckTimeReq, true means the check fails, and a skill
		/// without a tool requirement returns false.
		/// </summary>
		public static bool CheckToolReq(Recipe.SkillRequirement skillReq)
		{
			ItemInstance equippedTool = VillagerSelector.Instance.SelectedVillager.EquippedTool;
			return (skillReq.skill != null && skillReq.skill.requireTool != null && (equippedTool == null || equippedTool.item.GetComponent<Jalmeria.Item.Tool.Tool>().category != skillReq.skill.requireTool));
		}

		/// <summary>
		/// A Harvestable on the object selects the harvest path, and without one the IRecyclable
		/// path supplies time, sound and the follow-up entity. Time is spent before the tool can be
		/// destroyed, because GetRequiredTime reads the equipped tool's timeFactor. The products
		/// argument is replaced when surpriseContent is set.
		/// </summary>
		public static void Harvest(Villager villager, GameObject selectedGameObject, Recipe.SkillRequirement skillReq, int reqTime, int requiredToolUses, HarvestProduct[] products, HarvestDetailsPanel harvestDetailsPanel, bool surpriseContent)
		{
			if (selectedGameObject.GetComponent<Animal>())
			{
				Village.Village.Instance.animalsHarvested = true;
			}

			MapEntity entityAfterHarvest;
			string sound;

			Harvestable harvestable = selectedGameObject.GetComponent<Harvestable>();
			if (harvestable != null)
			{
				harvestable.harvested = true;
				entityAfterHarvest = harvestable.entityAfterExtraction;
				sound = harvestable.harvestedSound;
			}
			else
			{
				// Without a Harvestable the object is treated as recyclable; crates and floating
				// crates also add 1 to the pirate achievement stat.
				Jalmeria.Recipe.IRecyclable recyclable = selectedGameObject.GetComponent<Jalmeria.Recipe.IRecyclable>();
				recyclable.SetRecycled(true);
				entityAfterHarvest = recyclable.GetEntityAfterRecycling();
				sound = recyclable.GetRecycledSound();

				if (selectedGameObject.GetComponent<Crate>() != null || selectedGameObject.GetComponent<FloatingCrate>() != null)
				{
					AchievementManager.Instance.IncrementStat(AchievementManager.Instance.pirateStat, 1f);
				}
			}

			MapEntity mapEntity = selectedGameObject.GetComponent<MapEntity>();
			LevelMap map = Village.Village.Instance.levelMap;
			VillagerSelector.Instance.SpendTime(HarvestUtil.GetRequiredTime(villager, skillReq, reqTime, harvestable == null), skillReq);
			// Hands the post-harvest entity to PlantUtil together with the current turn and the
			// snowy state of this entity's cell, before the original entity is removed below.
			PlantUtil.AddNextEntity(entityAfterHarvest, mapEntity, map, map.calendar.turn, PlantUtil.IsSnowy(mapEntity, map));
			if (skillReq.skill != null && skillReq.skill.requireTool != null)
			{
				// Clumsy doubles the tool wear first, then Agile may cancel it entirely with even
				// odds, so a villager with both traits still has a half chance of no wear; for
				// example 3 uses become 6, or 0.
				if (villager.HasTrait(Villager.Trait.Clumsy))
				{
					requiredToolUses = requiredToolUses * 2;
				}

				if (villager.HasTrait(Villager.Trait.Agile) && Random.Range(0, 2) == 1)
				{
					requiredToolUses = 0;
				}

				// At zero or fewer remaining uses the tool object is destroyed and unequipped; the
				// panel's tool frame is refreshed in both cases.
				ToolInstance toolUsed = villager.EquippedTool.GetComponent<ToolInstance>();
				toolUsed.remainingUses -= requiredToolUses;
				if (toolUsed.remainingUses <= 0)
				{
					UnityEngine.Object.Destroy(toolUsed.gameObject);
					villager.EquippedTool = null;
				}
				VillagerSelector.Instance.selectedVillagerPanel.toolItemFrame.ItemInstance = villager.EquippedTool;
			}
			// Surprise content replaces the passed products with ones the IRecyclable generates
			// now, so the object must also be recyclable.
			if (surpriseContent)
			{
				Jalmeria.Recipe.IRecyclable recyclable = selectedGameObject.GetComponent<Jalmeria.Recipe.IRecyclable>();
				recyclable.GenerateSurpriseContent();
				products = recyclable.GetRecycleProducts();
			}

			// Each product becomes a fresh ItemOnMap instance carrying its quantity.
			ItemOnMap[] itemsToAdd = new ItemOnMap[products.Length];
			for (int i = 0; i < products.Length; i++)
			{
				HarvestProduct product = products[i];
				itemsToAdd[i] = UnityEngine.Object.Instantiate(product.itemEntity);
				itemsToAdd[i].Quantity = product.quantity;
			}
			// A soil layer passes its own cell as an extra position to AddItemsNearPosition; other
			// entities use the call without it.
			if (mapEntity.GetComponent<SoilLayer>() != null)
			{
				Village.Village.Instance.AddItemsNearPosition(itemsToAdd, MapUtility.GetCenterPosition(mapEntity), 0.3f, true, new Vector2I[] { mapEntity.positionOnMap });
			}
			else
			{
				Village.Village.Instance.AddItemsNearPosition(itemsToAdd, MapUtility.GetCenterPosition(mapEntity), 0.3f, true);
			}

			HarvestUtil.SetGraphicFeedback(selectedGameObject, false, false);
			Fallable fallable = selectedGameObject.GetComponent<Fallable>();
			if (fallable != null)
			{
				// Random.Range with int bounds excludes the upper one, giving 0 or 1, which maps
				// to a fall direction of -1 or 1.
				int dir = Random.Range(0, 2) * 2 - 1;
				fallable.FallAndFade(map, dir);
			}
			else
			{
				MapUtility.RemoveMapEntityWithFadeOut(mapEntity, map, true, MapEntityRenderer.DEFAULT_FADE_DURATION);
				// Removing a soil layer also clears the cell of every other entity except terrain,
				// soil layers and items on the map.
				if (mapEntity.GetComponent<SoilLayer>() != null)
				{
					SoilLayer.OnLayerRemoved(mapEntity.positionOnMap, map, true);

					foreach (MapEntity entity in map.EntitiesByPos[mapEntity.positionOnMap.x][mapEntity.positionOnMap.y].ToArray()) // !!! ToArray because MapEntity could be removed within the loop
					{
						if (entity.GetComponent<Terrain>() == null && entity.GetComponent<SoilLayer>() == null && entity.GetComponent<ItemOnMap>() == null)
							MapUtility.RemoveMapEntityWithFadeOut(entity, map, true, MapEntityRenderer.DEFAULT_FADE_DURATION);
					}

					MapCell cell = map.GetCell(mapEntity.positionOnMap);
					// Below zero altitude the exposed cell floods: the altitude is pushed down to
					// at least minWaterDepthUnderSand deep, so with a constant of 2 an altitude of
					// -1 becomes -2, and a water entity of height 2 is faded in.
					if (cell.Altitude < 0)
					{
						if (cell.Altitude > -GameConstants.Instance.minWaterDepthUnderSand)
							cell.Altitude = -GameConstants.Instance.minWaterDepthUnderSand;
						WaterRenderer water = MapUtility.InstantiateMapEntity<WaterRenderer>(GameConstants.Instance.waterEntity, map);
						water.height = -cell.Altitude;
						MapUtility.AddMapEntityWithFadeIn(water.GetComponent<MapEntity>(), map, mapEntity.positionOnMap, true, MapEntityRenderer.DEFAULT_FADE_DURATION);

						// Neighbouring water renderers are refreshed so they can adjust to the new
						// water cell.
						List<Vector2I> neighbours = MapUtility.GetNeighbourPositions(map, mapEntity.positionOnMap, true);
						foreach (Vector2I neighbour in neighbours)
						{
							WaterRenderer neighbourWater = map.GetEntityComponentAtPos<WaterRenderer>(neighbour);
							if (neighbourWater != null)
								neighbourWater.UpdateRenderer(map);
						}
					}
				}
			}

			// Listeners run only when at least one is subscribed, after the products have been
			// placed.
			if (Village.Village.Instance.onVillageItemsChanged != null)
				Village.Village.Instance.onVillageItemsChanged();

			RuntimeManager.PlayOneShot(sound);
			(Village.Village.Instance.mapInteractionManager.CurrentTool as AbstractMapInteractionTool).OnChangesMadeOnHoveredCell();
			if (harvestDetailsPanel.SelectedGameObject == selectedGameObject)
				Village.Village.Instance.tabSelector.HideAlternativeContent();
		}

		/// <summary>
		/// With marked set, each sprite gets an Outline, reusing an existing one, with colour index
		/// 0 when ok and 1 otherwise; unmarked, existing outlines are destroyed. A null object is
		/// ignored.
		/// </summary>
		public static void SetGraphicFeedback(GameObject gameObject, bool marked, bool ok)
		{
			if (gameObject != null)
			{
				List<SpriteRenderer> sprites = gameObject.GetComponent<MapEntityRenderer>().GetSprites(Village.Village.Instance.levelMap);
				foreach (SpriteRenderer sprite in sprites)
				{
					OutlineEffect.Outline outline = sprite.gameObject.GetComponent<OutlineEffect.Outline>();
					if (marked)
					{
						if (outline == null)
						{
							outline = sprite.gameObject.AddComponent<OutlineEffect.Outline>();
						}
						outline.color = ok ? 0 : 1;
					}
					else
					{
						if (outline != null)
							UnityEngine.Object.Destroy(outline);
					}
				}
			}
		}

		/// <summary>
		/// Candidates are non-destroyed harvestables that occupy the cell centre or water centre,
		/// or are soil layer index 0; soil layers are dropped unless allowSoilLayerHarvest is set,
		/// and no candidate gives null.
		/// </summary>
		public static Harvestable FindHarvestableEntity(Vector2I pos, bool allowSoilLayerHarvest)
		{
			LevelMap map = Village.Village.Instance.levelMap;
			bool isWater = MapUtility.GetWaterHeight(pos, Village.Village.Instance.levelMap) > 0;
			List<Harvestable> harvestables = map.GetEntityComponentsAtPos<Harvestable>(pos).FilterNonDestroyedMapEntities();
			List<Harvestable> physicallyOccupying = new List<Harvestable>();

			foreach (Harvestable harvestable in harvestables)
			{
				MapEntity mapEntity = harvestable.GetComponent<MapEntity>();
				if (MapUtility.PhysicallyOccupiesCenter(mapEntity, pos) || MapUtility.PhysicallyOccupiesWaterCenter(mapEntity, pos) || (mapEntity.GetComponent<SoilLayer>() && mapEntity.GetComponent<SoilLayer>().layerIndex == 0))
				{
					if (allowSoilLayerHarvest || harvestable.GetComponent<SoilLayer>() == null)
						physicallyOccupying.Add(harvestable);
				}
			}

			Harvestable mainHarvestable = null;
			if (physicallyOccupying.Count == 0)
			{
				return null;
			}
			else if (physicallyOccupying.Count == 1)
			{
				SoilLayer soilLayer = physicallyOccupying[0].GetComponent<SoilLayer>();
				if (soilLayer != null)
				{
					// A lone soil layer is refused when the cell has water, a building or an item
					// on the map.
					if (isWater || map.GetEntityComponentAtPos<Jalmeria.Building.Building>(pos) != null || map.GetEntityComponentAtPos<ItemOnMap>(pos) != null)
					{
						return null;
					}
					else
					{
						// It is also refused when any neighbour holds water whose altitude is not
						// 0.
						List<Vector2I> neighbours = MapUtility.GetNeighbourPositions(map, pos, false);
						foreach (Vector2I neighbour in neighbours)
						{
							if (MapUtility.GetWaterHeight(neighbour, map) > 0 && MapUtility.GetWaterAltitude(neighbour, map) != 0)
							{
								return null;
							}
						}
						return physicallyOccupying[0];
					}
				}
				else
				{
					mainHarvestable = physicallyOccupying[0];
				}
			}
			else
			{
				// With several candidates the last one that is not a soil layer wins; if all are
				// soil layers, mainHarvestable stays null and null is returned.
				for (int i = 0; i < physicallyOccupying.Count; i++)
				{
					if (physicallyOccupying[i].GetComponent<SoilLayer>() == null)
					{
						mainHarvestable = physicallyOccupying[i];
					}
				}
			}

			if (mainHarvestable != null)
			{
				return mainHarvestable;
			}
			return null;
		}

		/// <summary>
		/// Returns the first recyclable at pos that is not a Building and occupies the cell centre
		/// or water centre, or null; each IRecyclable is cast to MonoBehaviour to reach its
		/// MapEntity.
		/// </summary>
		public static Recipe.IRecyclable FindRecyclableEntity(Vector2I pos)
		{
			List<Recipe.IRecyclable> recyclables = Village.Village.Instance.levelMap.GetEntityComponentsAtPos<Recipe.IRecyclable>(pos);
			foreach (Recipe.IRecyclable recyclable in recyclables)
			{
				MapEntity mapEntity = (recyclable as MonoBehaviour).GetComponent<MapEntity>();
				if (!(mapEntity is Jalmeria.Building.Building) && (MapUtility.PhysicallyOccupiesCenter(mapEntity, pos) || MapUtility.PhysicallyOccupiesWaterCenter(mapEntity, pos)))
				{
					return recyclable;
				}
			}
			return null;
		}
	}
}
