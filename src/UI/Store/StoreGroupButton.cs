/*
 * A store group button that forwards clicks and hovering to the StorageWindow found among its
 * parents. A click selects this button, entering sets its item group as hovered, and exiting
 * clears the hover.
 */
using Jalmeria.Item;
using Jalmeria.UI.Tooltip;
using Jalmeria.UI.Window;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalmeria.UI.Store
{
    public class StoreGroupButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Image icon;
        public ItemGroup itemGroup;

        private StorageWindow storageWindow;

        private void Awake()
        {
            // Cached once in Awake, so the button must sit under a StorageWindow.
            storageWindow = GetComponentInParent<StorageWindow>();
        }

        public void Click()
        {
            storageWindow.SetSelectedGroupButton(this);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            storageWindow.SetHoveredItemGroup(itemGroup);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            storageWindow.SetNoHoveredItemGroup();
        }
    }
}
