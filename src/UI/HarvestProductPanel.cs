/*
 * Fills one product row with the localized item name, the item icon, and a translated quantity
 * line in which %quantity% is replaced by the product quantity, such as 3.
 */
using UnityEngine;
using Jalmeria.Recipe;
using Jalmeria.Localization;
using UnityEngine.UI;

namespace Jalmeria.UI
{
	public class HarvestProductPanel : MonoBehaviour
	{
		public LocalizedUIText nameText;
		public Image itemIcon;
		public Text quantityText;

		public void SetProduct(HarvestProduct product)
		{
			nameText.Key = LocalizationManager.Instance.GetKey(product.itemEntity.item.name, LocalizationManager.TranslationCateg.Item);
			itemIcon.sprite = product.itemEntity.item.icon;
			quantityText.text = LocalizationManager.Instance.GetTranslation("HarvestProductQuantityText").Replace("%quantity%", product.quantity.ToString());
		}
	}
}
