/*
 * Victory panel naming the unlocked scenario character, with the title key chosen by whether it
 * was already unlocked. On each enable, it starts the fade animation and tweens a layout element's
 * preferred size to expandEndValue after expandDelay.
 */
using UnityEngine;
using Jalmeria.Localization;
using UnityEngine.UI;
using Jalmeria.Village;
using DG.Tweening;

namespace Jalmeria.UI
{
	public class ScenarioVictoryPanel : MonoBehaviour
	{
		public LocalizedUIText unlockedCharacterTitle;
		public CharacterDetails characterDetails;
		public FadeAnim fadeAnim;
		public LayoutElement elementToExpand;
		public float expandDuration;
		public float expandDelay;
		public Vector2 expandEndValue;

        public void SetData(bool characterAlreadyUnlocked, Villager character)
        {
            unlockedCharacterTitle.Key = characterAlreadyUnlocked ? "AlreadyUnlockedCharacter" : "UnlockedCharacter";
            characterDetails.SetData(character);
        }

        private void OnEnable()
        {
            fadeAnim.StartAnim();
            elementToExpand.DOPreferredSize(expandEndValue, expandDuration).SetDelay(expandDelay).SetEase(Ease.InOutSine);
        }
    }
}
