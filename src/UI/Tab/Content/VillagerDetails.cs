/*
 * Shows the selected villager: portrait, states, one skill row per known skill with its progress,
 * time bar, equipped tool and display name. SetSelectedEntity only extracts the Villager from the
 * VillagerOnMap it is given, and UpdateContent builds everything, so UpdateContent must follow.
 * While the panel is enabled, a language change redraws the name.
 */
using Jalmeria;
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.Village;
using Jalmeria.Map;
using Jalmeria.Item;
using Jalmeria.UI.VillagerUI;
using Jalmeria.Localization;
using System;
using Jalmeria.Recipe;
using Jalmeria.Map.Renderer;
using Jalmeria.Audio;
using Jalmeria.Save;
using Jalmeria.UI.Time;
using FMODUnity;
using Utility = Jalmeria.Utility;

namespace Jalmeria.UI.Tab.Content
{
    public class VillagerDetails : EntityDetails
    {
        public Image portrait;
        public Text nameText;        
        public VillagerStates villagerStates;
        public GameObject skillListContainer;
        public SkillDescription skillDescriptionPrefab;
        public VillagerTimeBar villagerTimeBar;        
        public BasicItemFrame toolItemFrame;

        private Villager villager;

        public override void SetSelectedEntity(System.Object entity)
        {
            // Anything other than a VillagerOnMap makes the cast null, and reading Villager then
            // throws.
            villager = (entity as VillagerOnMap).Villager;
        }

        public override void UpdateContent()
        {
            Utility.HideToolTips(this.gameObject);
            portrait.sprite = villager.portraitCircle;
            villagerStates.Init(villager);
            // Old skill rows are removed before rebuilding, so repeated refreshes do not stack
            // them.
            Utility.RemoveAllChildren(skillListContainer);
            foreach (KnownSkill knownSkill in villager.knownSkills)
            {
                SkillDescription skillDescription = Instantiate(skillDescriptionPrefab, skillListContainer.transform, false);
                skillDescription.SetData(knownSkill.skill, knownSkill.progress);
            }
            villagerTimeBar.SetVillager(villager);
            toolItemFrame.ItemInstance = villager.EquippedTool;
            UpdateVariableTexts();
        }

        private void UpdateVariableTexts()
        {
            // Kept separate so a language change can redraw just the name.
            nameText.text = Utility.GetVillagerDisplayName(villager);
        }

        protected override void OnEnable()
        {
            // Subscribed while enabled and removed in OnDisable, so a hidden panel does not redraw
            // on a language change.
            LocalizationManager.Instance.onLanguageChanged += UpdateVariableTexts;
        }

        protected override void OnDisable()
        {
            LocalizationManager.Instance.onLanguageChanged -= UpdateVariableTexts;
        }
    }
}
