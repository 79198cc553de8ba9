/*
 * Shows one product entry: an icon plus a localized quantity label. A null item is treated as a
 * surprise item, with its own icon and a fixed label. While the frame is enabled it listens for
 * language changes and rebuilds the label, so it needs the item and quantity stored by SetData.
 */
using Jalmeria.Item;
using Jalmeria.Localization;
using Jalmeria.UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

public class ProductItemFrame : MonoBehaviour
{
    public Image itemIcon;
    public Text quantityText;
    public ItemTooltip itemTooltip;
    /// <summary>
    /// Shown instead of an item icon when SetData receives a null item.
    /// </summary>
    public Sprite surpriseItemIcon;

    private int quantity;
    private Item item;

    /// <summary>
    /// Subscribing only while enabled keeps a disabled frame from being called on language changes.
    /// It also pairs each subscription with the removal in OnDisable.
    /// </summary>
    void OnEnable()
    {
        LocalizationManager.Instance.onLanguageChanged += UpdateQuantityText;
    }

    void OnDisable()
    {
        LocalizationManager.Instance.onLanguageChanged -= UpdateQuantityText;
    }

    public void SetData(Item item, int quantity)
    {
        this.item = item;

        if (item == null)
        {
            itemIcon.sprite = surpriseItemIcon;
        }
        else
        {
            itemIcon.sprite = item.icon;
            // Only a real item records its quantity; a null item leaves the stored quantity as it
            // was.
            this.quantity = quantity;
        }
        UpdateQuantityText();

        // The tooltip gets the item even when it is null.
        itemTooltip.SetData(item);
    }

    private void UpdateQuantityText()
    {
        if (item == null)
        {
            quantityText.text = LocalizationManager.Instance.GetTranslation("SupriseItemQuantity");
        }
        else
        {
            // The %qty% placeholder in the translated template is replaced by the stored quantity;
            // with a quantity of 3 it becomes 3.
            quantityText.text = LocalizationManager.Instance.GetTranslation("ProductItemQuantity").Replace("%qty%", quantity.ToString());
        }
    }
}
