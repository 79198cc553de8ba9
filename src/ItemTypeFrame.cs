/*
 * Shows an item type's icon and, if a tooltip is wired, passes the item to it. The item is kept so
 * subclasses can use it later.
 */
using Jalmeria.Item;
using Jalmeria.UI.Tooltip;
using UnityEngine;

public class ItemTypeFrame : MonoBehaviour
{
    /// <summary>
    /// Required: SetItem writes its sprite without a null check.
    /// </summary>
    public UnityEngine.UI.Image itemIcon;
    public ItemTooltip itemTooltip;

    /// <summary>
    /// Protected so subclasses such as CraftRecipeLink can look up data for the item last given to
    /// SetItem.
    /// </summary>
    protected Item item;

    public void SetItem(Item item)
    {
        this.item = item;

        itemIcon.sprite = item.icon;

        // The tooltip is optional, but itemIcon is not.
        if (itemTooltip != null)
        {
            itemTooltip.SetData(item);
        }
    }
}
