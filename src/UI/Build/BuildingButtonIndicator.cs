/*
 * A small badge that shows a building's capacity: the storage slot count for a warehouse, the
 * villager array length for a dwelling, and nothing for any other building. SetBuilding picks the
 * icon, number and tooltip title, then fills the tooltip body. Because the body is built by
 * putting the count in place of %count% in a translated string, it is rebuilt on every language
 * change while the badge is enabled.
 */
using FMODUnity;
using Jalmeria.Audio;
using Jalmeria.Building;
using Jalmeria.Localization;
using Jalmeria.UI.Tab.Content;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Build
{
    public class BuildingButtonIndicator : MonoBehaviour
    {
        public Image icon;
        public Text text;
        public Sprite dwellingIcon;
        public Sprite warehouseIcon;
        public LocalizedUIText tooltipTitle;
        public Text tooltipInfo;

        private Building.Building building;



        private void OnEnable()
        {
            // Subscribed only while enabled, and paired with the removal in OnDisable, so a
            // disabled badge gets no language-change callbacks.
            LocalizationManager.Instance.onLanguageChanged += UpdateTooltipInfo;
        }

        private void OnDisable()
        {
            LocalizationManager.Instance.onLanguageChanged -= UpdateTooltipInfo;
        }


        public void SetBuilding(Building.Building building)
        {
            this.building = building;

            bool shown = true;

            // Warehouse is checked before Dwelling, so a building with both components is shown as
            // a warehouse.
            Warehouse warehouse = building.GetComponent<Warehouse>();
            if (warehouse != null)
            {
                this.icon.sprite = warehouseIcon;
                this.text.text = warehouse.storageSlots.Length.ToString();
                this.tooltipTitle.Key = "Warehouse";
            }
            else
            {
                Dwelling dwelling = building.GetComponent<Dwelling>();
                if (dwelling != null)
                {
                    this.icon.sprite = dwellingIcon;
                    this.text.text = dwelling.villagers.Length.ToString();
                    this.tooltipTitle.Key = "Dwelling";
                }
                else
                {
                    shown = false;
                }
            }

            // A building with neither component hides the whole badge.
            this.gameObject.SetActive(shown);

            UpdateTooltipInfo();
        }

        /// <summary>
        /// Repeats SetBuilding's component checks in the same order. For a building with neither
        /// component it leaves the tooltip text as it was.
        /// </summary>
        private void UpdateTooltipInfo()
        {
            Warehouse warehouse = building.GetComponent<Warehouse>();
            if (warehouse != null)
            {
                this.tooltipInfo.text = LocalizationManager.Instance.GetTranslation("WarehouseIndicatorTooltip").Replace("%count%", warehouse.storageSlots.Length.ToString());
            }
            else
            {
                Dwelling dwelling = building.GetComponent<Dwelling>();
                if (dwelling != null)
                {
                    this.tooltipInfo.text = LocalizationManager.Instance.GetTranslation("DwellingIndicatorTooltip").Replace("%count%", dwelling.villagers.Length.ToString());
                }
            }
        }
    }
}
