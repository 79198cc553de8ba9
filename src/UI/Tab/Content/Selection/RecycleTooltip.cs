/*
 * Recycle action built on the RepairRecycleCommon template. The time cost is the building's
 * recycle time, halved when the selected villager has the Recuperator trait; the base class then
 * rounds it up. The material list shows the building's recycle products. The action marks the
 * building for destruction and drops it from the warehouse list if it is one. It then spawns the
 * products near the building's center with a fade-in, removes the building from the map, notifies
 * item listeners, plays the recycle sound and closes the tab. CanDoActionSpecific returns null, so
 * only the time check can block recycling.
 */
using System.Collections.Generic;
using FMODUnity;
using Jalmeria.Audio;
using Jalmeria.Building;
using Jalmeria.Map;
using Jalmeria.Map.Renderer;
using Jalmeria.Save;
using Jalmeria.UI.Time;
using Jalmeria.UI.VillagerUI;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;
using Utility = Jalmeria.Utility;

namespace Jalmeria.UI.Tab.Content.Selection
{
    public class RecycleTooltip : RepairRecycleCommon
    {
        public ProductItemFrame productItemFramePrefab;

        protected override float GetRequiredTime()
        {
            float duration = building.GetRecycleTime();
            // For example, a recycle time of 5 becomes 2.5, and the base class's CeilToInt makes
            // it 3.
            if (VillagerSelector.Instance.SelectedVillager.HasTrait(Villager.Trait.Recuperator))
            {
                duration /= 2f;
            }
            return duration;
        }

        protected override void SetBuildingSpecific()
        {
            // The list is cleared before refilling, so calling SetBuilding again does not
            // duplicate frames.
            Utility.RemoveAllChildren(materialList);

            Recipe.HarvestProduct[] products = building.GetRecycleProducts();
            foreach (Recipe.HarvestProduct product in products)
            {
                ProductItemFrame productItemFrame = Instantiate(productItemFramePrefab, materialList.transform, false);
                productItemFrame.SetData(product.itemEntity.item, product.quantity);
            }
        }

        protected override void DoActionSpecific()
        {
            // The building is marked before it is removed from the map and the lists.
            building.MarkedForDestroy = true;
            if (building.GetComponent<Warehouse>() != null)
            {
                // Removes the building's Warehouse from the village's warehouse list.
                Village.Village.Instance.Warehouses.Remove(building.GetComponent<Warehouse>());
            }

            LevelMap levelMap = Village.Village.Instance.levelMap;
            Vector2I pos = MapUtility.GetCenterPosition(building);

            Recipe.HarvestProduct[] products = building.GetRecycleProducts();
            // One new map item per product, each carrying that product's quantity.
            ItemOnMap[] items = new ItemOnMap[products.Length];
            for (int i = 0; i < products.Length; i++)
            {
                Recipe.HarvestProduct product = products[i];
                items[i] = Instantiate(product.itemEntity);
                items[i].Quantity = product.quantity;
                MapEntityRenderer itemRenderer = items[i].GetComponent<MapEntityRenderer>();
                itemRenderer.FadeIn(0.2f);
            }
            // The products are placed around the building's center cell, spaced by 0.3.
            Village.Village.Instance.AddItemsNearPosition(items, pos, 0.3f, true);
            BuildingUtility.RemoveBuildingFromMap(building, levelMap);
            if (Village.Village.Instance.onVillageItemsChanged != null) Village.Village.Instance.onVillageItemsChanged();
            RuntimeManager.PlayOneShot(building.GetRecycledSound(), Vector3.zero);
            // Closes the alternative tab content, which shows this tooltip's building.
            UIManager.Instance.tabSelector.HideAlternativeContent();
        }

        protected override string CanDoActionSpecific(bool flicker)
        {
            // Nothing assigns this, so the method always returns null.
            string notEnoughMaterialMessage = null;

            Recipe.HarvestProduct[] products = building.GetRecycleProducts();
            Item.Item[] items = new Item.Item[products.Length];
            int[] quantities = new int[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = products[i].itemEntity.item;
                quantities[i] = products[i].quantity;
            }
            return notEnoughMaterialMessage;
        }
    }
}
