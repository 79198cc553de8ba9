/*
 * One entry in a tool list that, when clicked, gives its tool to the villager currently selected
 * in VillagerSelector. If another villager holds the tool, the two villagers swap tools. Otherwise
 * the tool is taken off the map or out of storage, and the selected villager's old tool takes its
 * place. SetData must run before a click, because the click hides the stored toolList.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Jalmeria.Localization;
using FMODUnity;
using Jalmeria.Audio;

namespace Jalmeria.UI
{
    public class ToolListItem : BasicItemFrame, IPointerClickHandler
    {
        public GameObject characterObject;
        public Image characterPortrait;
        public Text equippedByText;

        private GameObject toolList;
        private Village.Villager equippedBy;

        private void OnEnable()
        {
            LocalizationManager.Instance.onLanguageChanged += UpdateVariableTexts;
        }

        private void OnDisable()
        {
            LocalizationManager.Instance.onLanguageChanged -= UpdateVariableTexts;
        }


        /// <summary>
        /// equippedBy is null for a tool that lies on the map or in storage. That null hides the
        /// portrait and the "equipped by" text.
        /// </summary>
        public void SetData(Item.ItemInstance itemInstance, Village.Villager equippedBy, GameObject toolList)
        {
            this.toolList = toolList;
            ItemInstance = itemInstance;
            this.equippedBy = equippedBy;

            characterObject.SetActive(equippedBy != null);
            equippedByText.gameObject.SetActive(equippedBy != null);

            if (equippedBy != null)
            {
                characterPortrait.sprite = equippedBy.portraitCircle;
            }
            UpdateVariableTexts();
        }

        private void UpdateVariableTexts()
        {
            if (equippedBy != null)
            {
                equippedByText.text = LocalizationManager.Instance.GetTranslation("EquippedByText").Replace("%name%", Utility.GetVillagerDisplayName(equippedBy));
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Village.Villager selectedVillager = VillagerUI.VillagerSelector.Instance.SelectedVillager;

            // Swap case: the current holder receives the selected villager's tool, which may be
            // null.
            if (equippedBy != null)
            {
                equippedBy.EquippedTool = selectedVillager.EquippedTool;
            }
            else
            {
                // The tool leaves the map. The false argument is passed unchanged to RemoveEntity.
                Map.MapEntity mapEntity = itemInstance.GetComponent<Map.MapEntity>();
                Village.Village.Instance.levelMap.RemoveEntity(mapEntity, false);

                Map.ItemOnMap itemOnMap = itemInstance as Map.ItemOnMap;
                Village.Manager.StockManager.SlotInfo slotInfo = Village.Village.Instance.stockManager.GetStorageSlotWithExactItemOnMap(itemOnMap);
                // When a storage slot holds exactly this item, the slot takes the selected
                // villager's old tool, moved under that warehouse's transform, or becomes empty if
                // there was none.
                if (slotInfo != null)
                {
                    if (selectedVillager.EquippedTool == null)
                    {
                        slotInfo.slot.itemOnMap = null;
                    }
                    else
                    {
                        slotInfo.slot.itemOnMap = selectedVillager.EquippedTool as Map.ItemOnMap;
                        (selectedVillager.EquippedTool as Map.ItemOnMap).transform.SetParent(slotInfo.warehouse.transform, false);
                    }
                }
                else if (selectedVillager.EquippedTool != null)
                {
                    Village.Village.Instance.levelMap.AddEntity(selectedVillager.EquippedTool.GetComponent<Map.MapEntity>(), mapEntity.positionOnMap, true);
                }
            }

            // The new tool is assigned only after the old one has been placed somewhere.
            selectedVillager.EquippedTool = itemInstance;

            Utility.HideToolTips(toolList);
            toolList.SetActive(false);

            // The list closes and the selected villager's display refreshes to show the new tool.
            VillagerUI.VillagerSelector.Instance.UpdateSelectedVillagerComponent();

            RuntimeManager.PlayOneShot(AudioManager.Instance.dropToolSound);
        }

    }
}
