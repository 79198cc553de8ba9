/*
 * Base for alert icons. Subclasses fill their content from a report in InitContent and set a count
 * badge through SetQuantity. Clicking hides any tooltip and destroys the alert, and hovering
 * switches its image to the UI default material.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Jalmeria.UI.Alert
{
	public abstract class AbstractAlert: MonoBehaviour, IPointerEnterHandler
	{
        public Image quantityBackground;
        public Text quantityText;

        private void Start()
        {
        }

        public abstract void InitContent();

        protected void SetQuantity(int quantity)
        {
            quantityText.text = quantity.ToString();
            // A quantity of -1 hides the badge background; any other value, zero included, shows
            // it.
            quantityBackground.gameObject.SetActive(quantity != -1);
        }

        public void Click()
        {
            // Tooltips are hidden before the alert is destroyed, so none stays on screen for an
            // object that no longer exists.
            Utility.HideToolTips(gameObject);
            Destroy(gameObject);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // The material swap is one-way here: leaving the pointer does not restore the earlier
            // material.
            GetComponent<Image>().material = UIManager.Instance.defaultSpriteMaterial;
        }
	}
}
