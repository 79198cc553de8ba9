/*
 * Shows one item instance in an inventory-style slot: icon, tooltip, quantity label and, for
 * single tools, a health slider. Every change goes through the ItemInstance property into the
 * virtual SetItemInstance, so subclasses can add to it. A null instance means an empty slot: the
 * icon and quantity are hidden and any ToolTipDisplayer is disabled. The quantity label is also
 * rebuilt on language changes while the frame is enabled.
 */
using ExposeProperty;
using Jalmeria.Item;
using Jalmeria.Item.Tool;
using Jalmeria.Localization;
using Jalmeria.UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    public class BasicItemFrame : ExposableMonobehaviour
    {
        public Image itemIcon;
        public Image backgroundImage;
        public ItemTooltip itemTooltip;
        /// <summary>
        /// Shown only for a tool whose stack quantity is exactly 1.
        /// </summary>
        public Slider toolHealthSlider;
        /// <summary>
        /// Optional: UpdateQuantityText skips all work when this is not assigned.
        /// </summary>
        public Text quantityText;

        /// <summary>
        /// Set in SetItemInstance before UpdateQuantityText runs, which reads it to hide the
        /// quantity for tools.
        /// </summary>
        private bool isTool;

        /// <summary>
        /// The serialized backing field keeps the instance with the object. HideInInspector leaves
        /// editing to the exposed property below.
        /// </summary>
        [HideInInspector][SerializeField]
        protected ItemInstance itemInstance;

        /// <summary>
        /// The setter goes through SetItemInstance, so inspector edits and code assignments both
        /// refresh the visuals and reach any subclass override.
        /// </summary>
        [ExposeProperty]
        public ItemInstance ItemInstance
        {
            get
            {
                return this.itemInstance;
            }
            set
            {
                SetItemInstance(value);
            }
        }

        void OnEnable()
        {
            LocalizationManager.Instance.onLanguageChanged += UpdateQuantityText;
        }

        void OnDisable()
        {
            LocalizationManager.Instance.onLanguageChanged -= UpdateQuantityText;
        }

        protected virtual void SetItemInstance(ItemInstance itemInstance)
        {
            this.itemInstance = itemInstance;

            itemIcon.sprite = itemInstance == null ? null : itemInstance.item.icon;
            itemIcon.gameObject.SetActive(itemInstance != null);
            itemTooltip.SetData(itemInstance);

            // A frame counts as a tool only if the instance carries a ToolInstance component. A
            // null instance is never a tool.
            isTool = itemInstance != null && itemInstance.GetComponent<ToolInstance>() != null;
            // A stack of two or more tools gets no slider, since one health value would not
            // describe them all.
            toolHealthSlider.gameObject.SetActive(isTool && itemInstance.quantity == 1);

            if (isTool && itemInstance.quantity == 1)
            {
                Utility.UpdateToolHealthSlider(itemInstance, toolHealthSlider);
            }

            UpdateQuantityText();

            // The ToolTipDisplayer is optional. When one is present it only works for a filled
            // slot.
            var itemToolTip = GetComponent<ToolTipDisplayer>();

            if (itemToolTip != null)
            {
                itemToolTip.enabled = itemInstance != null;
            }
        }

        private void UpdateQuantityText()
        {
            if(quantityText != null)
            {
                // The label is hidden for empty slots and for tools, which show health instead of
                // a count.
                quantityText.gameObject.SetActive(itemInstance != null && !isTool);

                if (itemInstance != null)
                {
                    quantityText.text = LocalizationManager.Instance.GetTranslation("ItemDetailsQuantity").Replace("%qty%", itemInstance.quantity.ToString());
                }
            }
        }
    }
}
