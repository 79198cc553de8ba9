/*
 * A detail panel for one villager: name, portrait, a progress icon per skill and a frame per
 * trait. Skill icons are paired by index with the database's skill list. Trait frames beyond the
 * villager's trait count are hidden.
 */
using Jalmeria.Audio;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;

namespace Jalmeria.UI
{
    public class CharacterDetails : MonoBehaviour
    {
        public Text characterName;
        public Image portrait;
        public SkillIcon[] skillIcons;
        public TraitFrame[] traitFrames;

        private Villager villager;

        public void SetData(Villager villager)
        {
            // Passing the same villager again refreshes the details but skips the selection sound.
            if(villager != this.villager)
            {
                RuntimeManager.PlayOneShot(AudioManager.Instance.villagerSelectedSound);
            }
            this.villager = villager;

            this.characterName.text = Utility.GetVillagerDisplayName(villager);
            this.portrait.sprite = villager.portraitRect;

            for (int i = 0; i < skillIcons.Length; ++i)
            {
                // Icon i always shows database skill i, so the database needs at least as many
                // skills as there are icons.
                Skill skill = Database.Instance.skills[i];
                this.skillIcons[i].SetData(skill, Utility.GetProgress(villager, skill));
            }

            for (int i = 0; i < traitFrames.Length; ++i)
            {
                this.traitFrames[i].gameObject.SetActive(villager.traits.Length > i);
                if (villager.traits.Length > i)
                {
                    this.traitFrames[i].SetData(villager.traits[i]);
                }
            }
        }
    }
}
