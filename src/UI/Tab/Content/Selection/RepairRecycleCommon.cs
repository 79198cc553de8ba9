/*
 * Shared base for building actions that have a time cost and a confirm button. SetBuilding stores
 * the building, asks the subclass for a float duration and rounds it up. It then shows the rounded
 * time on the bar, lets the subclass build its material list and refreshes the warning message.
 * DoAction checks again, optionally with shake, flash and sound feedback. On success it spends the
 * rounded time from the selected villager and runs the subclass action. While the component is
 * enabled, a language change re-runs the check so the message is redrawn.
 */
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using Jalmeria.Audio;
using Jalmeria.Building;
using Jalmeria.Localization;
using Jalmeria.Map;
using Jalmeria.Recipe;
using Jalmeria.Save;
using Jalmeria.UI.Material;
using Jalmeria.UI.Time;
using Jalmeria.UI.VillagerUI;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;
using Utility = Jalmeria.Utility;

namespace Jalmeria.UI.Tab.Content.Selection
{
    public abstract class RepairRecycleCommon : MonoBehaviour
    {
        public BuildingDetailsFirstPanel buildingDetailsFirstPanel;
        public RequiredTimeBar requiredTimeBar;
        public GameObject materialList;
        public Text messageText;
        public Color notEnoughMaterialBackgroundColor;

        protected Building.Building building;
        protected int requiredTime;
        /// <summary>
        /// Filled only by subclasses that need per-material quantities, such as RepairTooltip.
        /// </summary>
        protected List<int> requiredMaterialQuantities;

        void OnEnable()
        {
            LocalizationManager.Instance.onLanguageChanged += UpdateMessage;
        }

        void OnDisable()
        {
            LocalizationManager.Instance.onLanguageChanged -= UpdateMessage;
        }

        public void SetBuilding(Building.Building building)
        {
            this.building = building;
            float duration = GetRequiredTime();
            // Fractional costs round up: 2.5 becomes 3, and 0 stays 0.
            requiredTime = Mathf.CeilToInt(duration);
            requiredTimeBar.SetTime(requiredTime, requiredTime, null);
            // Subclasses may rely on state filled by GetRequiredTime, so the order matters.
            // RepairTooltip's totalMaterialQuantities is an example.
            SetBuildingSpecific();
            UpdateMessage();
        }

        private void UpdateMessage()
        {
            CanDoAction();
        }

        private bool CanDoAction(bool flicker = false)
        {
            // God mode returns before any check and leaves the message untouched. DoAction still
            // spends the time.
            if (GlobalControl.Instance.godMode)
                return true;

            // The subclass warning is taken first, so a material warning takes precedence over the
            // time warning.
            string warningMessage = CanDoActionSpecific(flicker);

            if (VillagerSelector.Instance.SelectedVillager.actionTime < requiredTime)
            {
                if (warningMessage == null) warningMessage = LocalizationManager.Instance.GetTranslation("NotEnoughTimeMessage");
                if (flicker)
                {
                    UIManager.Shake(requiredTimeBar.gameObject);
                }
            }

            // The message object is hidden whenever there is nothing to warn about.
            messageText.gameObject.SetActive(warningMessage != null);
            if (warningMessage == null)
            {
                return true;
            }
            else
            {
                messageText.text = warningMessage;
                if (flicker)
                {
                    // Four yoyo loops of 0.25 s take the text to red and back twice, about one
                    // second.
                    messageText.DOColor(Color.red, 0.25f).SetLoops(4, LoopType.Yoyo);
                    RuntimeManager.PlayOneShot(AudioManager.Instance.actionDeniedSound, Vector3.zero);
                }
                return false;
            }
        }

        public void DoAction(bool flicker = false)
        {
            if (CanDoAction(flicker))
            {
                // The time is spent before the subclass action runs.
                VillagerSelector.Instance.SpendTime(requiredTime);
                DoActionSpecific();
            }
        }

        protected abstract string CanDoActionSpecific(bool flicker);
        protected abstract float GetRequiredTime();
        protected abstract void SetBuildingSpecific();
        protected abstract void DoActionSpecific();
    }
}
