/*
 * A button for one building group in the build tab. A click hands the button to the parent
 * BuildTabContent as the selected group, and GroupTitleKey turns the group name into a
 * localization key in the BuildingGroup category.
 */
using FMODUnity;
using Jalmeria.Audio;
using Jalmeria.Building;
using Jalmeria.UI.Tab.Content;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Build
{
    public class BuildingGroupButton : MonoBehaviour
    {
        public Image icon;
        public Sprite defaultIcon;
        public Sprite selectedIcon;
        public string buildingGroupName;
            
        private BuildTabContent buildingTabContent;

        public string GroupTitleKey
        {
            get
            {
                return Localization.LocalizationManager.Instance.GetKey(buildingGroupName, Localization.LocalizationManager.TranslationCateg.BuildingGroup);
            }
        }

        private void Awake()
        {
            // Looked up once in Awake, so the button must sit under a BuildTabContent for Click to
            // work.
            buildingTabContent = GetComponentInParent<BuildTabContent>();
        }

        public void Click()
        {
            buildingTabContent.SetSelectedGroupButton(this);
        }
    }
}
