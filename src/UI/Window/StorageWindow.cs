/*
 * Window that lists the village's stored items, filtered by the selected item group. The list is
 * rebuilt whenever village items change while the window is enabled. The chosen StoreGroupButton
 * is kept non-interactable to mark the selection. Choosing a button records its group, updates the
 * localized title and rebuilds the list. Ordinary groups get one StoredItemFrame per entry from
 * RecipeUtility.FilterItems, while the tools group gets one UnequippedToolItemFrame per item
 * instance. Hovering a group only changes the title. Numbered Category keys pick group buttons by
 * index, and a shortcut opens the build tab's warehouse group.
 */
using Jalmeria.Building;
using Jalmeria.Item;
using Jalmeria.Localization;
using Jalmeria.Recipe;
using Jalmeria.UI.Build;
using Jalmeria.UI.Store;
using Jalmeria.UI.Tab;
using Jalmeria.UI.Tab.Content;
using Jalmeria.Village;
using System;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Random = System.Random;

namespace Jalmeria.UI.Window
{
    public class StorageWindow : Window
    {
        public LocalizedUIText itemGroupTitleText;
        public GameObject itemListContainer;
        public StoreGroupButton defaultGroupButton;
        public StoredItemFrame storedItemFramePrefab;
        public UnequippedToolItemFrame unequippedToolFramePrefab;
        [SerializeField] public TabSelector tabSelector;
        [SerializeField] public TabItem buildTabItem;
        public BuildingGroupButton warehousesButton;
        public StoreGroupButton foodGroupButton;
        public Button[] foodRationingButtons;
        public ItemGroup toolsItemGroup;
        public StoreGroupButton[] storeGroupButtons;

        private StoreGroupButton selectedGroupButton;
        private ItemGroup selectedItemGroup;

        private void Awake()
        {
            // Awake sets this before the first OnEnable, so UpdateContent has a group to show when
            // the window first opens.
            selectedGroupButton = defaultGroupButton;
        }
        
        private void OnEnable()
        {
            UpdateContent();
            // Paired with the unsubscribe in OnDisable, so only an enabled window rebuilds on item
            // changes.
            Village.Village.Instance.onVillageItemsChanged += UpdateContent;
        }

        public override void OnDisable()
        {
            base.OnDisable();
            Village.Village.Instance.onVillageItemsChanged -= UpdateContent;
        }

        public void UpdateContent()
        {
            // Re-applying the current button reruns the whole selection and rebuilds the list.
            SetSelectedGroupButton(selectedGroupButton);
        }

        public void SetSelectedGroupButton(StoreGroupButton storeGroupButton)
        {
            if (selectedGroupButton != null)
            {
                // If the same button is passed again, it is re-enabled here and disabled again
                // below.
                selectedGroupButton.GetComponent<Button>().interactable = true;
            }

            selectedGroupButton = storeGroupButton;

            // With null, no button is disabled, and the group and list are left as they were.
            if (selectedGroupButton != null)
            {
                selectedGroupButton.GetComponent<Button>().interactable = false;

                SetSelectedGroup(selectedGroupButton.itemGroup);
            }
        }

        private void SetSelectedGroup(ItemGroup itemGroup)
        {
            UpdateSelectedGroupText(itemGroup);

            selectedItemGroup = itemGroup;

            UpdateItemList();
        }

        public void UpdateItemList()
        {
            // Every call destroys all existing frames and recreates them from the current village
            // items.
            Utility.RemoveAllChildren(itemListContainer);

            // A null group also takes this branch, and its title shows the ItemGroupAll key.
            if (selectedItemGroup != toolsItemGroup)
            {
                var availableItemInfos = RecipeUtility.FilterItems(Village.Village.Instance.GetItemInstances(true), selectedItemGroup);
                foreach (var availableItemInfo in availableItemInfos)
                {
                    var storedItemFrame = Instantiate(storedItemFramePrefab, itemListContainer.transform, false);
                    storedItemFrame.SetItemInfo(availableItemInfo);
                }
            }
            else
            {
                // Tools are listed as individual instances, each assigned to its own frame rather
                // than grouped into a summary entry.
                var unequippedTools = RecipeUtility.FilterItemsIndividually(Village.Village.Instance.GetItemInstances(true), selectedItemGroup);

                foreach (var itemInstance in unequippedTools)
                {
                    var unequippedToolFrame = Instantiate(unequippedToolFramePrefab, itemListContainer.transform, false);
                    unequippedToolFrame.ItemInstance = itemInstance;
                }
            }
        }

        public void StockpileShortcutClicked()
        {
            tabSelector.SelectedTabItem = buildTabItem;
            ((BuildTabContent) buildTabItem.content).SetSelectedGroupButton(warehousesButton);
        }

        public void SetHoveredItemGroup(ItemGroup itemGroup)
        {
            UpdateSelectedGroupText(itemGroup);
        }

        public void SetNoHoveredItemGroup()
        {
            // Ends a hover preview by restoring the title of the group that is actually selected.
            UpdateSelectedGroupText(selectedGroupButton.itemGroup);
        }

        private void UpdateSelectedGroupText(ItemGroup itemGroup)
        {
            if (itemGroup != null)
            {
                itemGroupTitleText.Key = LocalizationManager.Instance.GetKey(itemGroup.name, LocalizationManager.TranslationCateg.ItemGroup);
            }
            else
            {
                // Null has no group name to look up, so a fixed localization key is used instead.
                itemGroupTitleText.Key = "ItemGroupAll";
            }
        }

        public override void Update()
        {
            base.Update();

            if (InteractionManager.Instance.UIInteractionPermitted)
            {
                for (var i = 0; i < storeGroupButtons.Length; i++)
                {
                    // Category(i + 1) maps to storeGroupButtons[i]. For example, Category3 selects
                    // storeGroupButtons[2].
                    if (RebindableInput.GetKeyDown("Category"+(i + 1)))
                    {
                        SetSelectedGroupButton(storeGroupButtons[i]);
                        // The sound is the event set on the button's own StudioEventEmitter,
                        // played as a one-shot.
                        RuntimeManager.PlayOneShot(storeGroupButtons[i].GetComponent<StudioEventEmitter>().Event);
                    }
                }
            }
        }
    }
}
