/*
 * Sizes two bars in proportion to a tool's uses: blue for the uses left after the requirement and
 * red for the required uses. Each bar's width is its count times the width per use.
 */
using Jalmeria.Item;
using Jalmeria.Item.Tool;
using Jalmeria.Recipe;
using Jalmeria.UI.VillagerUI;
using Jalmeria.Village;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    public class ToolWearBar : MonoBehaviour
    {
        public Image blueBarImage;
        public Image redBarImage;
        public Text blueBarText;
        public Text redBarText;

        public void SetParams(int originalTotalUses, int remainingUses, int requiredUses)
        {
            // Width per use. Example: preferred width 200 and 50 total uses give 4; with 30
            // remaining and 10 required, blue is 20 uses (80 wide) and red is 10 uses (40 wide).
            float unitValue = GetComponent<LayoutElement>().preferredWidth / originalTotalUses;

            // Blue never drops below zero. When the requirement exceeds the remaining uses, blue
            // is 0 while red still shows the full requiredUses.
            int blueBarValue = Mathf.Max(0, remainingUses - requiredUses);
            blueBarImage.GetComponent<LayoutElement>().preferredWidth = unitValue * blueBarValue;
            blueBarText.text = blueBarValue.ToString();

            redBarImage.GetComponent<LayoutElement>().preferredWidth = unitValue * requiredUses;
            redBarText.text = requiredUses.ToString();
        }
    }
}
