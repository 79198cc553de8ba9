/*
 * Chooses which tip to show. Only conditional tips whose conditions hold, that are under their
 * display limit and that were not shown last are considered. Among those, only the highest
 * priority is kept, and one is drawn at random. If none qualifies, the default tip is returned.
 * The choice is remembered in lastShownTipIndex for the next call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalmeria.Tips
{
	public class TipsManager: MonoBehaviour
	{
        public AbstractTip defaultTip;
        public AbstractTip[] conditionalTips;
        
        /// <summary>
        /// Display counts kept in the same order as conditionalTips, so the two arrays must be the
        /// same length.
        /// </summary>
        public int[] currentDisplayTimes;

        /// <summary>
        /// Index into conditionalTips of the tip shown last, or -1 after the default tip.
        /// </summary>
        public int lastShownTipIndex;

        public AbstractTip SelectTip()
        {
            List<AbstractTip> tipsToConsider = ListValidTopPriorityTips();
            AbstractTip displayedTip;
            if (tipsToConsider.Count == 0)
            {
                displayedTip = defaultTip;
                // Showing the default tip does not count toward any limit; it only clears the
                // memory of the last conditional tip.
                lastShownTipIndex = -1;
            }
            else
            {
                displayedTip = tipsToConsider[Random.Range(0, tipsToConsider.Count)];
                lastShownTipIndex = Utility.IndexOf(conditionalTips, displayedTip);
                // The count goes up only when a conditional tip is actually chosen, which is what
                // maxDisplayTimes limits.
                currentDisplayTimes[lastShownTipIndex]++;
            }
            return displayedTip;
        }

        private List<AbstractTip> ListValidTopPriorityTips()
        {
            // The tip just shown is excluded, so the same conditional tip never appears twice in a
            // row.
            AbstractTip lastShownTip = lastShownTipIndex == -1 ? defaultTip : conditionalTips[lastShownTipIndex];
            List<AbstractTip> validTips = new List<AbstractTip>();
            for (int i = 0; i < conditionalTips.Length; i++)
            {
                AbstractTip conditionalTip = conditionalTips[i];
                // ConditionsMet is checked last, so it runs only for tips that passed the cheaper
                // checks.
                if (conditionalTip != lastShownTip && currentDisplayTimes[i] < conditionalTip.maxDisplayTimes && conditionalTip.ConditionsMet())
                {
                    // Keeps only the highest priority seen so far: with valid priorities 1, 3, 3,
                    // 2 in order, the list becomes [1], then [3], then [3, 3], and the 2 is
                    // ignored.
                    if (validTips.Count == 0 || validTips[0].priority == conditionalTip.priority)
                    {
                        validTips.Add(conditionalTip);
                    }
                    else if (conditionalTip.priority > validTips[0].priority)
                    {
                        validTips.Clear();
                        validTips.Add(conditionalTip);
                    }
                }
            }
            return validTips;
        }
	}
}
