/*
 * Tip that applies when a villager's health is at or below the game's low-health threshold, and
 * names that villager in its text.
 */
using System.Collections.Generic;
using Jalmeria.Village;

namespace Jalmeria.Tips
{
	public class LifeLowTip: AbstractTip
	{
        /// <summary>
        /// Set only by ConditionsMet, so GetText relies on ConditionsMet having returned true
        /// first.
        /// </summary>
        private Villager villager;

        public override bool ConditionsMet()
        {
            List<Villager> villagers = Village.Village.Instance.Villagers;
            foreach (Villager v in villagers)
            {
                // The first villager in list order that qualifies is the one named.
                if (v.currentHealth <= GameConstants.Instance.lowHealthThreshold)
                {
                    villager = v;
                    return true;
                }
            }
            return false;
        }

        public override string GetText()
        {
            // Replaces the %villager% placeholder in the translated text with that villager's
            // display name.
            return GetBaseText().Replace("%villager%", Utility.GetVillagerDisplayName(villager));
        }
	}
}
