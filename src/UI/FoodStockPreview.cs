/*
 * Shows the village's food stock and its per-turn consumption, colouring the stock by how well it
 * covers needs. It keeps a localized tooltip in sync. It refreshes when village items or the
 * villager list change, and when the language changes.
 */
using UnityEngine;
using Jalmeria.Map;
using Jalmeria.Audio;
using UnityEngine.UI;
using Jalmeria.Village;
using Jalmeria.Localization;

namespace Jalmeria.UI
{
	public class FoodStockPreview : MonoBehaviour
	{
		public Text currentStockText;
		public Text turnConsumptionText;
		public Image background;
		public Sprite backgroundOK;
		public Sprite backgroundNeutral;
		public Sprite backgroundKO;
		public Color colorOK;
		public Color colorNeutral;
		public Color colorKO;
		public Text toolTipText;

		/// <summary>
		/// Cached so the tooltip can be rebuilt on a language change without querying the village
		/// again.
		/// </summary>
		private int currentStockQty;
		private int villagerCount;
		private int turnConsumptionQty;

		private void OnEnable()
		{
			LocalizationManager.Instance.onLanguageChanged += UpdateVariableTexts;
		}
        private void OnDisable()
        {
			LocalizationManager.Instance.onLanguageChanged -= UpdateVariableTexts;
		}

        // Start is called before the first frame update
        void Start()
		{
			// Subscribed in Start rather than OnEnable and never removed in this class, so updates
			// keep arriving while the object is disabled.
			Village.Village.Instance.onVillageItemsChanged += UpdateContent;
			Village.Village.Instance.onVillagerListChanged += UpdateContent;
		}

		public void UpdateContent()
		{
			// Skips the refresh until the village and its villager list exist.
			if (Village.Village.Instance != null && Village.Village.Instance.Villagers != null)
            {
                UpdateContent(Village.Village.Instance.GetAvailableFoodQuantity(),
				Village.Village.Instance.Villagers.Count,
				Village.Village.Instance.GetTurnFoodConsumption());
			}	
		}

		private void UpdateContent(int currentStockQty, int villagerCount, int turnConsumptionQty)
		{
			this.currentStockQty = currentStockQty;
			this.villagerCount = villagerCount;
			this.turnConsumptionQty = turnConsumptionQty;

			currentStockText.text = currentStockQty.ToString();
			turnConsumptionText.text = turnConsumptionQty.ToString();

			// There are three tiers: stock at least equal to the turn consumption is OK, stock of
			// at least one per villager is neutral, and anything less is KO. For example, stock 8
			// with consumption 10 and 6 villagers is neutral.
			currentStockText.color = currentStockQty >= turnConsumptionQty ? colorOK : currentStockQty >= villagerCount ? colorNeutral : colorKO;
			background.sprite = currentStockQty >= turnConsumptionQty ? backgroundOK : currentStockQty >= villagerCount ? backgroundNeutral : backgroundKO;

			UpdateVariableTexts();
		}

		private void UpdateVariableTexts()
        {
			toolTipText.text = LocalizationManager.Instance.GetTranslation("FoodStockPreviewTooltip").Replace("%stock%", currentStockQty.ToString()).Replace("%req2%", villagerCount.ToString()).Replace("%req1%", turnConsumptionQty.ToString());
		}
	}
}
