/*
 * Shows one stored item's icon, quantity and tooltip. The data comes either from an
 * AvailableItemInfo or from an ItemInstance, which may be null for an empty slot.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.Item;
using Jalmeria.Recipe;
using Jalmeria.UI.Tooltip;

namespace Jalmeria.UI.Store
{
    public class StoredItemFrame : MonoBehaviour
    {
        public Image icon;
        public Text quantityText;
        public ItemTooltip itemTooltip;

        private AvailableItemInfo itemInfo;

        public void SetItemInfo(AvailableItemInfo itemInfo)
        {
            icon.sprite = itemInfo.item.icon;
            quantityText.text = itemInfo.quantity.ToString();
            UpdateToolTip(itemInfo.item);
        }

        public void SetItemInstance(ItemInstance itemInstance)
        {
            // A null instance hides the quantity's parent and the icon and disables the tooltip
            // displayer, leaving an empty frame. The previous sprite, text and tooltip data are
            // kept, only hidden.
            quantityText.transform.parent.gameObject.SetActive(itemInstance != null);
            icon.gameObject.SetActive(itemInstance != null);

            if (itemInstance != null)
            {
                icon.sprite = itemInstance.item.icon;
                quantityText.text = itemInstance.Quantity.ToString();
                UpdateToolTip(itemInstance.item);
            }

            GetComponent<ToolTipDisplayer>().enabled = itemInstance != null;
        }

        private void UpdateToolTip(Item.Item item)
        {
            itemTooltip.SetData(item);
        }
    }
}
