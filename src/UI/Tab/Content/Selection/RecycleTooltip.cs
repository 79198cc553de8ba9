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
    /// <summary>
    /// Recycling removes the building and drops its recycle products near the building's center.
    /// </summary>
    public class RecycleTooltip : RepairRecycleCommon
    {
        public ProductItemFrame productItemFramePrefab;

        protected override float GetRequiredTime()
        {
            float duration = building.GetRecycleTime();
            if (VillagerSelector.Instance.SelectedVillager.HasTrait(Villager.Trait.Recuperator))
            {
                // The Recuperator trait halves the time, for example 5 becomes 2.5. The base class
                // then rounds it up to 3.
                duration /= 2f;
            }
            return duration;
        }

        protected override void SetBuildingSpecific()
        {
            Utility.RemoveAllChildren(materialList);

            Recipe.HarvestProduct[] products = building.GetRecycleProducts();
            foreach (Recipe.HarvestProduct hp in products)
            {
                ProductItemFrame ppi = Instantiate(productItemFramePrefab, materialList.transform, false);
                ppi.SetData(hp.itemEntity.item, hp.quantity);
            }
        }

        protected override void DoActionSpecific()
        {
            // The building is marked for destruction and removed from the warehouse list before it
            // leaves the map.
            building.MarkedForDestroy = true;
            if (building.GetComponent<Warehouse>() != null)
            {
                Village.Village.Instance.Warehouses.Remove(building.GetComponent<Warehouse>());
            }

            LevelMap lm = Village.Village.Instance.levelMap;
            Vector2I pos = MapUtility.GetCenterPosition(building);

            Recipe.HarvestProduct[] hps = building.GetRecycleProducts();
            ItemOnMap[] items = new ItemOnMap[hps.Length];
            for (int i = 0; i < hps.Length; i++)
            {
                Recipe.HarvestProduct hp = hps[i];
                items[i] = Instantiate(hp.itemEntity);
                items[i].Quantity = hp.quantity;
                MapEntityRenderer der = items[i].GetComponent<MapEntityRenderer>();
                der.FadeIn(0.2f);
            }
            // Products are dropped before the building is removed from the map.
            Village.Village.Instance.AddItemsNearPosition(items, pos, 0.3f, true);
            BuildingUtility.RemoveBuildingFromMap(building, lm);
            if (Village.Village.Instance.onVillageItemsChanged != null) Village.Village.Instance.onVillageItemsChanged();
            RuntimeManager.PlayOneShot(building.GetRecycledSound(), Vector3.zero);
            UIManager.Instance.tabSelector.HideAlternativeContent();
        }

        /// <summary>
        /// Recycling has no material requirement, so this always returns null.
        /// </summary>
        protected override string CanDoActionSpecific(bool flicker)
        {
            string notEnoughMaterialKey = null;

            Recipe.HarvestProduct[] hps = building.GetRecycleProducts();
            Item.Item[] items = new Item.Item[hps.Length];
            int[] qties = new int[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = hps[i].itemEntity.item;
                qties[i] = hps[i].quantity;
            }
            return notEnoughMaterialKey;
        }
    }
}
