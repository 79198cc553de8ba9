/*
 * Tab content showing a single item lying on the map in a BasicItemFrame. The item is stored so
 * the tab can refresh by applying it again.
 */
using Jalmeria.Map;
using Jalmeria.UI.Tab.Content;
using UnityEngine;

namespace Jalmeria.UI
{
    public class ItemDetails : TabContent
    {
        public BasicItemFrame itemFrame;

        private ItemOnMap itemOnMap;

        public void SetData(ItemOnMap itemOnMap)
        {
            this.itemOnMap = itemOnMap;

            // The map item goes straight to the frame's ItemInstance property, which refreshes
            // icon, tooltip and quantity.
            this.itemFrame.ItemInstance = itemOnMap;
        }

        public override void UpdateContent()
        {
            // Tooltips are hidden before the frame is refilled, so a stale tooltip is not left
            // showing.
            Utility.HideToolTips(this.gameObject);
            SetData(this.itemOnMap);
        }
    }
}
