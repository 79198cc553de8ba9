/*
 * Fills an item tooltip. The name and description keys come from the item, or from the surprise
 * keys for a null item, and a wear line is shown only for a tool instance in a stack of one.
 * SetData(ItemInstance) first runs SetData(Item), which clears the tool, then looks up the
 * ToolInstance on the instance and refreshes the wear line. While the tooltip is enabled, the wear
 * line is also refreshed on language changes.
 */
using Jalmeria.Item;
using Jalmeria.Item.Tool;
using Jalmeria.Localization;
using Jalmeria.UI.VillagerUI;
using Jalmeria.Village;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Tooltip
{
    public class ItemTooltip : MonoBehaviour
    {
        public LocalizedUIText nameText;
        public LocalizedUIText descText;
        public Text toolHealthText;

        /// <summary>
        /// The instance last passed in; the wear check reads its quantity.
        /// </summary>
        private ItemInstance itemInstance;
        private ToolInstance toolInstance;

        void OnEnable()
        {
            LocalizationManager.Instance.onLanguageChanged += UpdateToolHealthText;
        }

        void OnDisable()
        {
            LocalizationManager.Instance.onLanguageChanged -= UpdateToolHealthText;
        }

        public void SetData(Item.Item item)
        {
            if (item == null)
            {
                // A null item shows the surprise name and description.
                nameText.Key = "SurpriseItemName";
                descText.Key = "SurpriseItemDesc";
            }
            else
            {
                nameText.Key = LocalizationManager.Instance.GetKey(item.name, LocalizationManager.TranslationCateg.Item);
                descText.Key = LocalizationManager.Instance.GetKey(item.name, LocalizationManager.TranslationCateg.ItemDesc);
            }

            // Clearing the tool here stops a plain item from showing the previous tool's wear.
            toolInstance = null;
            UpdateToolHealthText();
        }

        public void SetData(ItemInstance itemInstance)
        {
            this.itemInstance = itemInstance;

            // A null instance is still stored but leaves the displayed texts as they were.
            if (itemInstance != null)
            {
                SetData(itemInstance.item);
                toolInstance = itemInstance.GetComponent<ToolInstance>();
                UpdateToolHealthText();
            }
        }

        private void UpdateToolHealthText()
        {
            if(toolHealthText != null)
            {
                // Wear text is shown only for a stack of one; for larger stacks the field is
                // hidden.
                toolHealthText.gameObject.SetActive(toolInstance != null && itemInstance.quantity == 1);
                if(toolInstance != null && itemInstance.quantity == 1)
                {
                    // The ItemInstance on the tool's own object is what gets passed on.
                    Utility.UpdateToolHealthText(toolInstance.GetComponent<ItemInstance>(), toolHealthText, "ToolHealthTextLong");
                }
            }
        }
    }
}
