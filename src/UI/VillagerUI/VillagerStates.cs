/*
 * Init fills every part from one villager: health bar and text, the homeless marker when the
 * village finds no dwelling for it, and one icon per current modifier.
 */
using Jalmeria.UI.Journal;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.VillagerUI
{
    /// <summary>
    /// A villager's state: health, whether it has a home, and the modifiers of the day.
    /// </summary>
    public class VillagerStates : MonoBehaviour
    {
        public Slider healthBar;
        public Text healthText;
        public GameObject homelessState;
        public Transform modifierList;
        public ModifierIcon modifierIconPrefab;

        public void Init(Villager villager)
        {
            // The maximum is set before the value, because the slider clamps its value to its
            // range. Example: old maximum 10, new health 15 would otherwise show 10.
            healthBar.maxValue = villager.maxHealth;
            healthBar.value = villager.currentHealth;
            healthText.text = villager.currentHealth + " / " + villager.maxHealth;
            homelessState.SetActive(Village.Village.Instance.GetDwelling(villager) == null);

            // Old icons are removed first, so calling Init again does not pile icons up.
            Utility.RemoveAllChildren(modifierList);
            foreach (VillagerModifier modifier in villager.modifiers)
            {
                Instantiate(modifierIconPrefab, modifierList, false).SetData(modifier);
            }
        }
    }
}
