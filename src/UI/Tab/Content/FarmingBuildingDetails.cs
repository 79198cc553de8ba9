/*
 * Runs a production building's panel: the active or inactive view, skill requirement, time cost
 * and status message, plus a timed harvest. Farm checks that the selected villager has enough
 * action time and blocks all interactions. It then takes the building's product list and starts
 * the OK button animation and a chain of DoIteration calls. Each iteration drops the nonzero
 * product quantities near a position from the building, plays its sound and spends one time unit.
 * It then reschedules itself with Invoke until iterationCount is reached. When the button
 * animation ends, the listeners are notified, the panel is refreshed and interactions are
 * permitted again.
 */
using DG.Tweening;
using FMODUnity;
using Jalmeria.Audio;
using Jalmeria.Building;
using Jalmeria.Localization;
using Jalmeria.Map;
using Jalmeria.Save;
using Jalmeria.UI.Material;
using Jalmeria.UI.Time;
using Jalmeria.UI.VillagerUI;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;
using Utility = Jalmeria.Utility;

namespace Jalmeria.UI.Tab.Content
{
    public class FarmingBuildingDetails : MonoBehaviour
    {
        public RequiredTimeBar requiredTimeBar;
        public ProgressBarAnim okButtonAnim;
        public Text messageText;
        public RequiredSkillIcon skillRequirementIcon;
        public float animationIterationDuration;
        public GameObject activeBuildingPanel;
        public GameObject inactiveBuildingPanel;
        public LocalizedUIText inactiveBuildingMessage;
        public LocalizedUIText okButtonKey;

        /// <summary>
        /// Set by SetData. UpdateContent reuses it, so SetData must have run at least once before.
        /// </summary>
        protected FarmingBuilding farmingBuilding;

        /// <summary>
        /// farmingProducts, iterationIndex, iterationCount and okButtonTweener hold the state of
        /// the one harvest currently running.
        /// </summary>
        private ItemOnMap[] farmingProducts;
        private int iterationIndex;
        private int iterationCount;
        private Tweener okButtonTweener;

        void Awake()
        {
            // Registered once in Awake rather than in OnEnable, so the end-of-animation handler
            // stays attached even while the panel is disabled.
            okButtonAnim.animationEndedListeners += OnOkButtonAnimationEnd;
        }

        void OnEnable()
        {
            LocalizationManager.Instance.onLanguageChanged += UpdateWarningMessage;
        }

        void OnDisable()
        {
            LocalizationManager.Instance.onLanguageChanged -= UpdateWarningMessage;
        }

        public void UpdateContent()
        {
            SetData(farmingBuilding);
        }

        public void SetData(FarmingBuilding farmingBuilding)
        {
            this.farmingBuilding = farmingBuilding;
            activeBuildingPanel.SetActive(farmingBuilding.IsActive());
            inactiveBuildingPanel.SetActive(!farmingBuilding.IsActive());
            skillRequirementIcon.SetData(farmingBuilding.skillRequirement.skill, farmingBuilding.skillRequirement.minLevel);
            // Current and required time are both the same fixed cost.
            requiredTimeBar.SetTime(GetRequiredTime(), GetRequiredTime(), farmingBuilding.skillRequirement.skill);
            inactiveBuildingMessage.Key = farmingBuilding.inactiveMessageKey;
            okButtonKey.Key = farmingBuilding.actionButtonKey;
            UpdateWarningMessage();
        }

        public void Farm(bool giveGraphicFeedback = false)
        {
            // CanFarm also writes the status message, even when it refuses.
            if (CanFarm(giveGraphicFeedback))
            {
                // Interactions stay blocked until FarmingAnimationEnd turns them back on.
                InteractionManager.Instance.SetAllInteractionsPermitted(false);
                farmingProducts = farmingBuilding.GetProducts();
                // GetRequiredTime returns 1, so a harvest is one iteration.
                iterationCount = GetRequiredTime();
                StartFarmingAnimation();
            }
        }

        private void OnOkButtonAnimationEnd()
        {
            FarmingAnimationEnd();
        }

        private void FarmingAnimationEnd()
        {
            // The delegate is checked for null because it has no subscribers until something
            // registers.
            if (Village.Village.Instance.onVillageItemsChanged != null) Village.Village.Instance.onVillageItemsChanged();
            UpdateContent();
            InteractionManager.Instance.SetAllInteractionsPermitted(true);
        }

        private int GetRequiredTime()
        {
            // This constant is both the time cost checked in CanFarm and the number of iterations,
            // which each spend one unit.
            return 1;
        }

        /// <summary>
        /// The only check is the selected villager's action time. The message text is updated
        /// whichever way the check goes.
        /// </summary>
        private bool CanFarm(bool giveGraphicFeedback = false)
        {
            string warningMessage = null;
            if (VillagerSelector.Instance.SelectedVillager.actionTime < GetRequiredTime())
            {
                // The null check keeps the first warning found.
                if (warningMessage == null) warningMessage = LocalizationManager.Instance.GetTranslation("NotEnoughTimeMessage");
                if (giveGraphicFeedback)
                {
                    UIManager.Shake(requiredTimeBar.gameObject);
                }
            }
            if (warningMessage == null)
            {
                messageText.text = LocalizationManager.Instance.GetTranslation("CanFarmMessage");
                return true;
            }
            {
                messageText.text = warningMessage;
                return false;
            }
        }

        private void UpdateWarningMessage()
        {
            // The result is discarded; only the message update is wanted.
            CanFarm();
        }

        public void StartFarmingAnimation()
        {
            // The first iteration fires after one iteration duration, and the button tween runs
            // duration × count. For example, 0.5 s × 1 gives a 0.5 s tween, ending with the last
            // iteration.
            iterationIndex = 0;
            Invoke("DoIteration", animationIterationDuration);
            okButtonTweener = okButtonAnim.StartAnim(animationIterationDuration * iterationCount);
        }

        /// <summary>
        /// Each product index i is paired with quantities[i], so GetIterationQuantities must return
        /// at least as many entries as GetProducts.
        /// </summary>
        private void DoIteration()
        {
            // If the building has become inactive, nothing is produced and the button tween is
            // jumped to its end instead.
            if (farmingBuilding.IsActive())
            {
                Vector2I pos;
                int[] quantities = farmingBuilding.GetIterationQuantities(out pos);
                int count = 0;
                for (int i = 0; i < farmingProducts.Length; i++)
                {
                    // Zero quantities are skipped. count only counts products actually dropped, so
                    // with three drops the extra values passed are 0, 0.3 and 0.6.
                    if (quantities[i] > 0)
                    {
                        ItemOnMap product = Instantiate(farmingProducts[i]);
                        product.Quantity = quantities[i];
                        product.name += " x" + product.quantity;
                        Village.Village.Instance.AddItemNearPosition(product, pos, count * 0.3f);
                        count++;
                    }
                }

                RuntimeManager.PlayOneShot(farmingBuilding.GetSound(), Vector3.zero);
                // One time unit per iteration, so the total spent equals GetRequiredTime.
                VillagerSelector.Instance.SpendTime(1, farmingBuilding.GetSkillRequirement());

                iterationIndex++;
                if (iterationIndex < iterationCount)
                {
                    Invoke("DoIteration", animationIterationDuration);
                }
            }
            else
            {
                okButtonTweener.Goto(okButtonTweener.Duration(), true);
            }
        }
    }
}
