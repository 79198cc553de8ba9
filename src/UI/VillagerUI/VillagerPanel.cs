/*
 * SetVillager stores the villager and fills whichever of the portrait, name and tool frame are
 * assigned on this panel; GetVillager hands the stored villager back to other code.
 */
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.VillagerUI
{
    /// <summary>
    /// Panel showing one villager: portrait, name and equipped tool, each optional on the panel.
    /// </summary>
    public class VillagerPanel : MonoBehaviour
    {
        public Image portrait;
        public Text nameText;
        public BasicItemFrame toolItemFrame;

        /// <summary>
        /// Protected, so derived panels can read the shown villager.
        /// </summary>
        protected Villager villager;

        public void SetVillager(Villager villager)
        {
            this.villager = villager;
            // Each part is checked for null, so one script serves panels built with only some of
            // the parts.
            if (portrait != null)
            {
                portrait.sprite = villager.portraitCircle;
            }
            if (nameText != null)
            {
                nameText.text = Utility.GetVillagerDisplayName(villager);
            }
            if (toolItemFrame != null)
            {
                toolItemFrame.ItemInstance = villager.EquippedTool;
            }
        }

        public Villager GetVillager()
        {
            return villager;
        }
    }
}
