using System.Collections.Generic;
using FMODUnity;
using Jalmeria.Audio;
using Jalmeria.Recipe;
using Jalmeria.Village;
using UnityEngine;

namespace Jalmeria.UI.VillagerUI
{
    /// <summary>
    /// The villager bar: one button per living villager, in the village's order. The selected
    /// villager is the one whose time and skills every action uses and spends.
    /// </summary>
    public class VillagerSelector : MonoBehaviour
    {
        private static VillagerSelector instance;
        public static VillagerSelector Instance { get { return instance; } }

        public VillagerButton villagerButtonPrefab;
        public Transform villagerButtonList;
        public VillagerPanel selectedVillagerPanel;

        [System.NonSerialized]
        public bool initialized;

        private Villager selectedVillager;
        private readonly List<VillagerButton> villagerButtons = new List<VillagerButton>();
        private bool buttonsDraggable;

        public Villager SelectedVillager { get { return selectedVillager; } }

        private void Awake()
        {
            instance = this;
        }

        public void Init()
        {
            initialized = true;
            OnVillagersChanged();
        }

        /// <summary>
        /// Rebuilds the buttons from the village's list. The selection stays unless its villager
        /// left the list, then it goes to the first villager.
        /// </summary>
        public void OnVillagersChanged()
        {
            foreach (VillagerButton button in villagerButtons)
            {
                Destroy(button.gameObject);
            }
            villagerButtons.Clear();

            List<Villager> villagers = Village.Village.Instance.Villagers;
            foreach (Villager villager in villagers)
            {
                VillagerButton button = Instantiate(villagerButtonPrefab, villagerButtonList, false);
                button.SetVillager(villager);
                button.draggableVillager.enabled = buttonsDraggable;
                villagerButtons.Add(button);
            }

            if (villagers.Count > 0 && !villagers.Contains(selectedVillager))
            {
                SetSelectedVillager(villagers[0]);
            }
            else
            {
                UpdateSelectedVillagerComponent();
            }
        }

        /// <summary>
        /// A new selection plays the selection sound and refreshes the open tab, whose
        /// requirements depend on the villager.
        /// </summary>
        public void SetSelectedVillager(Villager villager)
        {
            bool changed = villager != selectedVillager;
            selectedVillager = villager;
            UpdateSelectedVillagerComponent();
            if (changed)
            {
                RuntimeManager.PlayOneShot(AudioManager.Instance.villagerSelectedSound);
                UIManager.Instance.tabSelector.UpdateDisplayedContent();
            }
        }

        /// <summary>
        /// Scrolling wraps around the ends of the list.
        /// </summary>
        public void SelectNext()
        {
            SelectWithOffset(1);
        }

        public void SelectPrevious()
        {
            SelectWithOffset(-1);
        }

        private void SelectWithOffset(int offset)
        {
            List<Villager> villagers = Village.Village.Instance.Villagers;
            if (villagers.Count > 0)
            {
                int index = villagers.IndexOf(selectedVillager) + offset;
                SetSelectedVillager(villagers[(index % villagers.Count + villagers.Count) % villagers.Count]);
            }
        }

        /// <summary>
        /// Refreshes the selected villager's panel and the buttons' selection state and time.
        /// </summary>
        public void UpdateSelectedVillagerComponent()
        {
            foreach (VillagerButton button in villagerButtons)
            {
                button.UpdateSelection(selectedVillager);
            }
            UpdateTimeBars();
            if (selectedVillager != null)
            {
                selectedVillagerPanel.SetVillager(selectedVillager);
            }
        }

        public void UpdateTimeBars()
        {
            foreach (VillagerButton button in villagerButtons)
            {
                button.UpdateTimeBar();
            }
        }

        /// <summary>
        /// The selected villager spends the time; skillReq, when given, is the skill that grows.
        /// </summary>
        public void SpendTime(int time, SkillRequirement skillReq = null)
        {
            Village.Village.Instance.SpendTime(selectedVillager, time, skillReq);
            UpdateSelectedVillagerComponent();
        }

        /// <summary>
        /// Buttons can be dragged onto dwelling slots only while the dwelling details are open.
        /// </summary>
        public void SetVillagerButtonsDraggable(bool draggable)
        {
            buttonsDraggable = draggable;
            foreach (VillagerButton button in villagerButtons)
            {
                button.draggableVillager.enabled = draggable;
            }
        }

        public void OpenCharacterWindow()
        {
            UIManager.Instance.characterWindow.gameObject.SetActive(true);
        }
    }
}
