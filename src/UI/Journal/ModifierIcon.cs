/*
 * Shows one villager modifier as an icon, with a health line and a time line, each shown only when
 * its value is nonzero. The description gets a localization key looked up from the modifier's name
 * rather than translated text.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.Localization;

namespace Jalmeria.UI.Journal
{
    public class ModifierIcon : MonoBehaviour
    {
        public Image icon;
        public GameObject healthLine;
        public Text healthVariationText;
        public GameObject timeLine;
        public Text timeVariationText;
        public LocalizedUIText description;

        public void SetData(Village.VillagerModifier modifier)
        {
            icon.sprite = modifier.icon;

            healthLine.SetActive(modifier.healthModifier != 0);
            // Positive values get an explicit plus sign, and negative ones keep their own minus
            // sign, so 3 shows "+3" and -2 shows "-2".
            healthVariationText.text = (modifier.healthModifier > 0 ? "+" : string.Empty) + modifier.healthModifier;

            timeLine.SetActive(modifier.timeModifier != 0);
            timeVariationText.text = (modifier.timeModifier > 0 ? "+" : string.Empty) + modifier.timeModifier;

            description.Key = LocalizationManager.Instance.GetKey(modifier.name, LocalizationManager.TranslationCateg.Modifier);
        }
    }
}
