/*
 * Popup of villagers that can be placed in a clicked dwelling slot. SetData moves the popup next
 * to the slot and rebuilds one item for each village villager except the one already in that slot.
 * When no other villager is left, it shows a "no other villager" text instead of the list.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    public class DwellingSlotVillagerList : MonoBehaviour
    {
        public Transform list;
        public DwellingSlotVillagerListItem villagerListItemPrefab;
        public Localization.LocalizedUIText noOtherVillagerText;

        public void SetData(DwellingSlot dwellingSlot)
        {
            // Fixed offset of 32 to the left of and 28 below the slot's position.
            transform.position = dwellingSlot.transform.position - new Vector3(32, 28);

            Utility.RemoveAllChildren(list.gameObject);

            // Counts the items built, so an empty result switches to the text below.
            int otherVillagerCount = 0;
            foreach (var villager in Village.Village.Instance.Villagers) {
                if (villager != dwellingSlot.Villager) {
                    var villagerListItem = Instantiate(villagerListItemPrefab, list, false);
                    villagerListItem.SetData(villager, gameObject, dwellingSlot);
                    ++otherVillagerCount;
                }
            }

            list.gameObject.SetActive(otherVillagerCount > 0);
            noOtherVillagerText.gameObject.SetActive(otherVillagerCount == 0);
        }
    }
}
