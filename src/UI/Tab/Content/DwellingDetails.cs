/*
 * Lists a dwelling's villager slots and keeps a title showing occupied against total slots.
 * SetData stores the dwelling, refreshes the title and rebuilds one DwellingSlot per entry of
 * dwelling.villagers. The title is refreshed again on language changes while the panel is enabled
 * and on villager assignment events. Villager buttons are draggable only while this panel is
 * enabled.
 */
using Jalmeria.Building;
using Jalmeria.Localization;
using Jalmeria.UI.VillagerUI;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Tab.Content
{
    public class DwellingDetails : MonoBehaviour
    {
        public Text titleText;
        public GameObject dwellingSlotList;
        public DwellingSlot dwellingSlotPrefab;

        private Dwelling dwelling;

        private void OnEnable()
        {
            LocalizationManager.Instance.onLanguageChanged += UpdateTitle;
            // Dragging is switched on for the panel's enabled lifetime and off again in OnDisable,
            // so the two calls must stay paired.
            VillagerSelector.Instance.SetVillagerButtonsDraggable(true);
        }

        private void OnDisable()
        {
            LocalizationManager.Instance.onLanguageChanged -= UpdateTitle;
            VillagerSelector.Instance.SetVillagerButtonsDraggable(false);
        }

        private void Start()
        {
            // Assignment events update the title even while the panel is disabled, until the
            // panel is destroyed.
            Village.Village.Instance.onVillagerAssigned += UpdateTitle;
            Village.Village.Instance.onVillagerUnassigned += UpdateTitle;
        }

        private void OnDestroy()
        {
            // The village instance may be gone by the time this object is destroyed, so
            // unsubscribing is guarded.
            if (Village.Village.Instance != null)
            {
                Village.Village.Instance.onVillagerAssigned -= UpdateTitle;
                Village.Village.Instance.onVillagerUnassigned -= UpdateTitle;
            }
        }

        public void SetData(Dwelling dwelling)
        {
            this.dwelling = dwelling;
            UpdateTitle();
            Utility.RemoveAllChildren(dwellingSlotList);
            // Slots mirror the array one to one and receive their index; null entries still get a
            // slot.
            for (int i = 0; i < dwelling.villagers.Length; i++)
            {
                var dwellingSlot = Instantiate(dwellingSlotPrefab, dwellingSlotList.transform, false);
                dwellingSlot.SetData(dwelling.villagers[i], dwelling, i);
            }
        }

        private void UpdateTitle()
        {
            // Null entries count as free slots, so a four-entry array with one null gives 3
            // occupied of 4 total.
            int totalCount = 0;
            int occupiedCount = 0;
            totalCount = dwelling.villagers.Length;
            foreach (Villager villager in dwelling.villagers)
            {
                if (villager != null)
                {
                    occupiedCount++;
                }
            }
            this.titleText.text = LocalizationManager.Instance.GetTranslation("OccupiedDwellingSlots").Replace("%occupied%", occupiedCount.ToString()).Replace("%total%", totalCount.ToString());
        }

        public Dwelling Dwelling
        {
            get
            {
                return dwelling;
            }
        }

        public DwellingSlot GetDwellingSlot(int index)
        {
            // The index counts slots in hierarchy order, which is the order in which SetData
            // created them.
            return dwellingSlotList.GetComponentsInChildren<DwellingSlot>()[index];
        }
    }
}
