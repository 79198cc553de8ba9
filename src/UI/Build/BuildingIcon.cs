/*
 * Shows one building's icon, capacity badge, localized name and description. SetBuilding fills all
 * four from a single building, and takes both the name key and the description key from the
 * building's object name under two different translation categories.
 */
using FMODUnity;
using Jalmeria.Audio;
using Jalmeria.Localization;
using Jalmeria.UI;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalmeria.UI.Build
{
    public class BuildingIcon : MonoBehaviour
    {
        public Image icon;
        public Building.Building building;
        public BuildingButtonIndicator indicator;
        public LocalizedUIText buildingNameText;
        public LocalizedUIText buildingDescriptionText;

        public void SetBuilding(Building.Building building)
        {
            this.building = building;
            this.icon.sprite = building.icon;
            this.indicator.SetBuilding(building);
            this.buildingNameText.Key = LocalizationManager.Instance.GetKey(building.name, LocalizationManager.TranslationCateg.MapEntity);
            this.buildingDescriptionText.Key = LocalizationManager.Instance.GetKey(building.name, LocalizationManager.TranslationCateg.MapEntityDesc);
        }
    }
}
