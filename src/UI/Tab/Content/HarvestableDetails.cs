/*
 * Details panel for harvestables that ignores the selected entity; refreshing it only hides the
 * tooltips under this object.
 */
using Jalmeria;
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.Localization;
using Jalmeria.UI;

namespace Jalmeria.UI.Tab.Content
{
    public class HarvestableDetails : EntityDetails
    {

        public override void SetSelectedEntity(object entity)
        {
        }

        public override void UpdateContent()
        {
            Utility.HideToolTips(this.gameObject);
        }
    }
}
