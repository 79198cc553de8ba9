/*
 * Links an item type to its crafting recipe. Hovering shows a craftable marker if the item has
 * craftable info. Pressing on it opens that item in the craft tab and switches to the tab. Both
 * handlers look up the info again from the item stored by ItemTypeFrame.SetItem.
 */
using Jalmeria.Recipe;
using Jalmeria.UI.Craft;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalmeria.UI
{
    public class CraftRecipeLink : ItemTypeFrame, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
    {
        public UnityEngine.UI.Image craftableIcon;

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Items with no craftable info return null here, and hovering them shows nothing.
            var craftableItemInfo = RecipeUtility.GetCraftableItemInfo(item);

            if (craftableItemInfo != null)
            {
                craftableIcon.gameObject.SetActive(true);
                craftableIcon.sprite = craftableItemInfo.button.selectedIcon;
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Hidden on every exit, whether or not the enter handler showed it.
            craftableIcon.gameObject.SetActive(false);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            var craftableItemInfo = RecipeUtility.GetCraftableItemInfo(item);

            if (craftableItemInfo != null)
            {
                // Open tooltips are hidden first so they do not stay over the craft tab that opens
                // next.
                Utility.HideToolTips(this.gameObject);
                UIManager.Instance.craftTabContent.SelectCraftableItem(craftableItemInfo);
                // The tab is set only when it differs, so pressing while the craft tab is open
                // does not assign it again.
                if (UIManager.Instance.tabSelector.SelectedTabItem != UIManager.Instance.craftTabItem)
                {
                    UIManager.Instance.tabSelector.SelectedTabItem = UIManager.Instance.craftTabItem;
                }
            }
        }
    }
}
