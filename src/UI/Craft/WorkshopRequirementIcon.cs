/*
 * Shows whether the village has the workshop a recipe needs. The icon hides itself when no
 * workshop prefab is set. Otherwise it picks the ok or ko background depending on whether the
 * village has that workshop, and fills a tooltip title and icon from the prefab.
 */
using System;
using Jalmeria.Localization;
using Jalmeria.Recipe;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Craft
{
    public class WorkshopRequirementIcon : MonoBehaviour
    {
        public Sprite okSprite;
        public Sprite koSprite;
        public Image backgroundImage;
        public Text toolTipTitleText;
        public Image toolTipWorkshopIcon;

        public void SetRequirement(WorkshopRequirement requirement)
        {
            gameObject.SetActive(requirement.workshopPrefab != null);
            if (requirement.workshopPrefab != null) {
                bool haveWorkshop = Village.Village.Instance.HasWorkshop(requirement.workshopPrefab);
                backgroundImage.sprite = haveWorkshop ? okSprite : koSprite;
                // The %workshop% placeholder in the title template is replaced with the prefab's
                // name, translated in the map-entity category.
                toolTipTitleText.text = LocalizationManager.Instance.GetTranslation("WorkshopReqTitle").Replace("%workshop%", LocalizationManager.Instance.GetTranslation(requirement.workshopPrefab.name, LocalizationManager.TranslationCateg.MapEntity));
                // The prefab must carry a Building component to supply the icon.
                toolTipWorkshopIcon.sprite = requirement.workshopPrefab.GetComponent<Building.Building>().icon;
            }
        }
    }
}
