using Jalmeria.Recipe;
using Jalmeria.UI.Tooltip;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalmeria.UI.Material
{
    /// <summary>
    /// One candidate item for a material requirement: its icon and "in stock / required"
    /// quantities, in the short colour when the stock does not cover the requirement.
    /// </summary>
    public class RequiredMaterialFrame : MonoBehaviour, IPointerClickHandler
    {
        public Image itemIcon;
        public ItemTooltip itemTooltip;
        public Text quantityText;
        public Color enoughColor = Color.white;
        public Color notEnoughColor = Color.red;

        private AvailableItemInfo itemInfo;
        private int requiredQuantity;
        private bool linkToCraftRecipe;

        /// <summary>
        /// With linkToCraftRecipe, a click opens the craft tab on the recipe of this item, if any;
        /// the craft tab's own lists leave it off since it would rebuild them under the click.
        /// </summary>
        public void SetData(AvailableItemInfo itemInfo, int requiredQuantity, bool linkToCraftRecipe = false)
        {
            this.itemInfo = itemInfo;
            this.requiredQuantity = requiredQuantity;
            this.linkToCraftRecipe = linkToCraftRecipe;

            itemIcon.sprite = itemInfo.item.icon;
            itemTooltip.SetData(itemInfo.item);
            quantityText.text = itemInfo.quantity + " / " + requiredQuantity;
            quantityText.color = IsQuantitySufficient() ? enoughColor : notEnoughColor;
        }

        public AvailableItemInfo GetItemInfo()
        {
            return itemInfo;
        }

        public bool IsQuantitySufficient()
        {
            return itemInfo.quantity >= requiredQuantity;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!linkToCraftRecipe)
            {
                return;
            }
            var craftableItemInfo = RecipeUtility.GetCraftableItemInfo(itemInfo.item);
            if (craftableItemInfo != null)
            {
                Utility.HideToolTips(gameObject);
                UIManager.Instance.craftTabContent.SelectCraftableItem(craftableItemInfo);
                if (UIManager.Instance.tabSelector.SelectedTabItem != UIManager.Instance.craftTabItem)
                {
                    UIManager.Instance.tabSelector.SelectedTabItem = UIManager.Instance.craftTabItem;
                }
            }
        }
    }
}
