using Jalmeria.Localization;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI
{
	/// <summary>
	/// Shows one trait's icon, name and description.
	/// </summary>
	public class TraitFrame : MonoBehaviour
	{
		/// <summary>
		/// Icon of the trait
		/// </summary>
		public Image icon;

		/// <summary>
		/// Name of the trait
		/// </summary>
		public LocalizedUIText nameText;

		/// <summary>
		/// Description of the trait
		/// </summary>
		public LocalizedUIText descriptionText;

		public void SetData(Villager.Trait trait)
		{
			icon.sprite = Database.Instance.GetTraitData(trait).icon;
			// The same enum name is looked up under two categories, one for the name and one for
			// the description.
			nameText.Key = LocalizationManager.Instance.GetKey(trait.ToString(), LocalizationManager.TranslationCateg.TraitName);
			descriptionText.Key = LocalizationManager.Instance.GetKey(trait.ToString(), LocalizationManager.TranslationCateg.TraitDesc);
		}
	}
}
