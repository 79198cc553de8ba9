/*
 * Repair action built on the RepairRecycleCommon template. GetRequiredTime adds up the time and
 * per-material quantities of every damaged element. It compresses the time on a logarithmic curve
 * and halves it for a villager with the Repairer trait. SetBuildingSpecific shows a material frame
 * for each nonzero quantity, together with the available items. CanDoActionSpecific blocks when
 * any frame is short of items and names the first missing item. DoActionSpecific consumes the
 * items, with a flying animation outside god mode, then restores full structure and refreshes the
 * building panel.
 */
using System.Collections.Generic;
using DG.Tweening;
using Jalmeria.Building;
using Jalmeria.Item;
using Jalmeria.Localization;
using Jalmeria.Map;
using Jalmeria.Map.Renderer;
using Jalmeria.Recipe;
using Jalmeria.Save;
using Jalmeria.UI.Material;
using Jalmeria.UI.Time;
using Jalmeria.UI.VillagerUI;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;
using Utility = Jalmeria.Utility;

namespace Jalmeria.UI.Tab.Content.Selection
{
    public class RepairTooltip : RepairRecycleCommon
    {
        public RequiredMaterialFrame requiredMaterialPrefab;

        /// <summary>
        /// Written by GetRequiredTime and read by SetBuildingSpecific. This relies on the base
        /// class calling them in that order.
        /// </summary>
        float[] totalMaterialQuantities;

        protected override float GetRequiredTime()
        {
            float droppedStruct = 0;

            // One slot per material requirement of the building process. Each damaged element's
            // materialQuantities is indexed the same way and must have at least this many entries.
            totalMaterialQuantities = new float[building.buildingProcess.materialRequirements.Length];
            List<BuildingElementInstance> elementInstances = building.GetElementInstances(false);
            foreach (BuildingElementInstance elementInstance in elementInstances)
            {
                if (elementInstance.damaged)
                {
                    // The raw repair time is the sum of the damaged elements' build times.
                    droppedStruct += elementInstance.buildingElement.requiredTime;
                    for (int i = 0; i < totalMaterialQuantities.Length; i++)
                    {
                        totalMaterialQuantities[i] += elementInstance.buildingElement.materialQuantities[i];
                    }
                }
            }
            // The cost is min(x, 7·log10(x+1)). It stays linear up to about 5, so 2 gives 2, while
            // 20 gives 7·log10(21) ≈ 9.26, which the base rounds up to 10.
            float duration = Mathf.Min(droppedStruct, Mathf.Log10(droppedStruct + 1f) * 7);
            if (VillagerSelector.Instance.SelectedVillager.HasTrait(Villager.Trait.Repairer))
            {
                // Halving comes after the curve: 9.26 becomes 4.63, which rounds up to 5.
                duration /= 2f;
            }
            return duration;
        }

        protected override void SetBuildingSpecific()
        {
            Utility.RemoveAllChildren(materialList);

            requiredMaterialQuantities = new List<int>();
            for (int i = 0; i < totalMaterialQuantities.Length; i++)
            {
                // Fractional totals round up (2.4 needs 3), and materials totalling 0 get no
                // frame.
                int requiredQty = Mathf.CeilToInt(totalMaterialQuantities[i]);
                if (requiredQty > 0)
                {
                    // Only nonzero quantities are added. This list therefore follows the order of
                    // the frames created, not the material index i.
                    requiredMaterialQuantities.Add(requiredQty);
                    // Looks up the village's items that match the material chosen for slot i.
                    AvailableItemInfo availableItemInfo = RecipeUtility.FindAvailableItems(Village.Village.Instance.GetItemInstances(true), building.GetChosenMaterialItem(i));
                    RequiredMaterialFrame requiredMaterialFrame = Instantiate(requiredMaterialPrefab, materialList.transform, false);
                    requiredMaterialFrame.SetData(availableItemInfo, requiredQty, true);
                }
            }
        }

        protected override void DoActionSpecific()
        {
            // The frames under materialList are paired with requiredMaterialQuantities by
            // position, which is why both skip the same zero entries.
            List<ConsumeItemInfo> requiredItems = Utility.GetConsumeItemInfoFromRequiredMaterialFrames(materialList, requiredMaterialQuantities.ToArray());
            // In god mode this call is skipped.
            if (!GlobalControl.Instance.godMode)
                Utility.MakeReqItemsFly(building.GetComponent<MapEntity>(), requiredItems);
            if (Village.Village.Instance.onVillageItemsChanged != null) Village.Village.Instance.onVillageItemsChanged();
            // The structure is reset to the maximum no matter how much was damaged.
            building.CurrentStructure = building.maxStructure;
            buildingDetailsFirstPanel.SetData(building);
            // The repair button's tooltip hosts this panel, so it is hidden once the repair is
            // done.
            buildingDetailsFirstPanel.repairButton.GetComponent<ToolTipDisplayer>().HideToolTip();
        }

        protected override string CanDoActionSpecific(bool flicker)
        {
            string notEnoughMaterialMessage = null;

            RequiredMaterialFrame[] reqMatFrames = materialList.GetComponentsInChildren<RequiredMaterialFrame>();
            // Every frame is checked, so each short material flashes, but only the first one found
            // is named in the message.
            for (int i = 0; i < reqMatFrames.Length; i++)
            {
                if (!reqMatFrames[i].IsQuantitySufficient())
                {
                    string name = LocalizationManager.Instance.GetTranslation(reqMatFrames[i].GetItemInfo().item.name, LocalizationManager.TranslationCateg.Item);
                    if (notEnoughMaterialMessage == null) notEnoughMaterialMessage = LocalizationManager.Instance.GetTranslation("NotEnoughMaterialMessage").Replace("%itemName%", name);
                    if (flicker)
                    {
                        reqMatFrames[i].GetComponent<Image>().DOColor(notEnoughMaterialBackgroundColor, 0.25f).SetLoops(4, LoopType.Yoyo);
                    }
                }
            }
            return notEnoughMaterialMessage;
        }
    }
}
