/*
 * One row in the dwelling-slot villager picker. SetData shows the villager's portrait and
 * action-time bar and, when the villager already lives in a dwelling, that dwelling's icon.
 * Clicking hides the picker and swaps assignments. The villager's old place in their previous
 * dwelling takes whoever was in the target slot, which may be null, and the target slot takes the
 * clicked villager. The dwelling details are then redrawn, the village is notified and a sound
 * plays.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    public class DwellingSlotVillagerListItem : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public Image dwellingIcon;
        public Image villagerIcon;
        public Image timeBar;
        public Image backgroundImage;
        public Sprite hoveredBackground;
        public Sprite defaultBackground;

        private Village.Villager villager;
        private GameObject dwellingSlotVillagerList;
        private DwellingSlot dwellingSlot;
        /// <summary>
        /// Looked up once in SetData. The click relies on this snapshot rather than a fresh lookup.
        /// </summary>
        private Building.Dwelling previousVillagerDwelling;

        public void SetData(Village.Villager villager, GameObject dwellingSlotVillagerList, DwellingSlot dwellingSlot)
        {
            this.villager = villager;
            this.dwellingSlotVillagerList = dwellingSlotVillagerList;
            this.dwellingSlot = dwellingSlot;

            // Null when the villager has no dwelling, which hides the dwelling icon.
            previousVillagerDwelling = Village.Village.Instance.GetDwelling(villager);
            dwellingIcon.gameObject.SetActive(previousVillagerDwelling != null);
            if (previousVillagerDwelling != null)
                dwellingIcon.sprite = previousVillagerDwelling.GetComponent<Building.Building>().icon;

            villagerIcon.gameObject.SetActive(villager != null);
            timeBar.gameObject.SetActive(villager != null);
            if (villager != null) {
                villagerIcon.sprite = villager.portraitCircle;
                timeBar.fillAmount = (float)villager.actionTime / GameConstants.Instance.villagerMaxActionTimePerTurn;
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            dwellingSlotVillagerList.SetActive(false);

            if (previousVillagerDwelling != null) {
                //Previous assignation deleted
                int index = Utility.IndexOf(previousVillagerDwelling.villagers, villager);
                // Must run before the next line, which overwrites dwellingSlot.Villager.
                previousVillagerDwelling.villagers[index] = dwellingSlot.Villager;
            }
            // Evaluated right to left. The slot's Villager property is set first, which refreshes
            // its visuals, and the same villager is then written into the dwelling's array at the
            // slot's index.
            dwellingSlot.Dwelling.villagers[dwellingSlot.Index] = dwellingSlot.Villager = villager;
            UIManager.Instance.dwellingDetails.SetData(dwellingSlot.Dwelling);

            Village.Village.Instance.VillagerAssigned();

            FMODUnity.RuntimeManager.PlayOneShot(Audio.AudioManager.Instance.assignToDwellingSound);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            backgroundImage.sprite = hoveredBackground;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            backgroundImage.sprite = defaultBackground;
        }
    }
}
