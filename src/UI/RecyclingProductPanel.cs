/*
 * Displays one HarvestProduct: its localized item name when a name text is assigned, the item's
 * icon, and a quantity line built by replacing %quantity% in a translated template.
 */
using Jalmeria.Localization;
using Jalmeria.Recipe;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    public class RecyclingProductPanel : MonoBehaviour
    {
        public LocalizedUIText nameText;
        public Image itemIcon;
        public Text quantityText;

        public void SetProduct(HarvestProduct product)
        {
            if (nameText != null)
            {
                // The localization key is resolved from the item's name in the Item category.
                nameText.Key = LocalizationManager.Instance.GetKey(product.itemEntity.item.name, LocalizationManager.TranslationCateg.Item);
            }
            itemIcon.sprite = product.itemEntity.item.icon;
            quantityText.text = LocalizationManager.Instance.GetTranslation("RecyclingProductQuantityText").Replace("%quantity%", product.quantity.ToString());
        }
    }
}
