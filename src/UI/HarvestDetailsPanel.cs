/*
 * Tab content describing a harvestable or recyclable map object for the selected villager: preview
 * image, localized name and description, skill, time and tool requirements, products, and plant
 * details. Both public SetData overloads feed one private SetData, which caches the selection.
 * HarvestIfPossible re-checks the requirements through CanHarvest before calling
 * HarvestUtil.Harvest with the cached values. UpdateContent re-reads the cached object to refresh
 * the panel, or hides the alternative tab content when nothing is selected.
 */
using UnityEngine;
using Jalmeria.UI.VillagerUI;
using Jalmeria.Recipe;
using Jalmeria.Localization;
using UnityEngine.UI;
using Jalmeria.Audio;
using Jalmeria.Map;
using Jalmeria.Village;
using Jalmeria.Map.Plant;
using Jalmeria.UI.Tab.Content;
using Jalmeria.Map.Renderer;
using Jalmeria.UI.Time;

namespace Jalmeria.UI
{
	public class HarvestDetailsPanel : TabContent
	{
		public Image image;
		public LocalizedUIText nameText;
		public LocalizedUIText descText;
		public GameObject productsPanel;
		public ProductItemFrame[] productItemFrames;
		public RequiredSkillIcon requiredSkillIcon;
		public RequiredTimeBar requiredTimeBar;
		public ToolRequirementIcon toolRequirementIcon;
		public Image actionTypeImage;
		public Sprite harvestActionSprite;
		public Sprite recycleActionSprite;
		public Text messageText;
		public LocalizedUIText harvestButtonText;
		public string harvestButtonKey;
		public string recycleButtonKey;
		public PlantDetails plantDetails;

		/// <summary>
		/// Holds the last unprocessed selection; passing an already-processed object leaves it and
		/// the other cached requirements unchanged.
		/// </summary>
		private GameObject selectedGameObject;

		public GameObject SelectedGameObject { get { return selectedGameObject; } }
		private bool alreadyProcessed;
		private SkillRequirement selectedSkillReq;
		private int selectedTimeReq;
		private int selectedToolUses;
		private bool selectedSurpriseContent;
		private bool selectedIsRecycling;

		private HarvestProduct[] selectedProducts;

		private static int MAX_IMAGE_HEIGHT = 164;

		public void SetData(Harvestable harvestable)
		{
			SetData(harvestable.gameObject, harvestable.name, harvestActionSprite, harvestable.skillRequirement, harvestable.time, harvestable.requiredToolUses, harvestable.products, false,
			        harvestable.harvested, harvestButtonKey, /*isRecycling*/false);
		}

		public void SetData(IRecyclable recyclable)
		{
			SetData(((MonoBehaviour)recyclable).gameObject, recyclable.GetName(), recycleActionSprite, recyclable.GetRecycleSkillRequirement(), recyclable.GetRecycleTime(), recyclable.GetRecycleRequiredToolUses(), recyclable.GetRecycleProducts(), recyclable.HasSurpriseContent(),
			        recyclable.IsRecycled(), recycleButtonKey, /*isRecycling*/true);
		}


		private void SetData(GameObject selectedGameObject, string name, Sprite actionTypeSprite, SkillRequirement skillRequirement, int requiredTime, int requiredToolUses, HarvestProduct[] products, bool surpriseContent,
		                     bool alreadyProcessed, string buttonKey, bool isRecycling)
		{
			this.alreadyProcessed = alreadyProcessed;

			// A processed object only sets the flag, so the previous data stays on screen while
			// CanHarvest refuses.
			if (!alreadyProcessed)
			{
				this.selectedGameObject = selectedGameObject;
				this.selectedSkillReq = skillRequirement;
				this.selectedTimeReq = requiredTime;
				this.selectedProducts = products;
				this.selectedToolUses = requiredToolUses;
				this.selectedSurpriseContent = surpriseContent;
				this.selectedIsRecycling = isRecycling;

				image.sprite = GetPreviewSprite(selectedGameObject.GetComponent<MapEntityRenderer>());
				Utility.SetParentLayoutElementPreferredHeightIfNeeded(image, MAX_IMAGE_HEIGHT);

				nameText.Key = LocalizationManager.Instance.GetKey(name, LocalizationManager.TranslationCateg.MapEntity);
				descText.Key = LocalizationManager.Instance.GetKey(name, LocalizationManager.TranslationCateg.MapEntityDesc);
				requiredSkillIcon.SetData(skillRequirement.skill, skillRequirement.minLevel);
				// The bar gets both the time adjusted for the selected villager and the base time.
				requiredTimeBar.SetTime(HarvestUtil.GetRequiredTime(VillagerSelector.Instance.SelectedVillager, skillRequirement, selectedTimeReq, isRecycling),
										selectedTimeReq, skillRequirement.skill);
				// A Clumsy villager doubles the displayed tool uses, so 3 becomes 6. A null skill
				// passes no tool. The cached selectedToolUses stays unadjusted.
				toolRequirementIcon.SetData(skillRequirement.skill == null ? null : skillRequirement.skill.requireTool, requiredToolUses * (VillagerSelector.Instance.SelectedVillager.HasTrait(Villager.Trait.Clumsy) ? 2 : 1));
				// Frames beyond the product count are hidden; products beyond the frame count are
				// not displayed.
				for (int i = 0; i < productItemFrames.Length; i++)
				{
					if (i < products.Length)
					{
						productItemFrames[i].SetData(products[i].itemEntity.item, products[i].quantity);
					}
					productItemFrames[i].gameObject.SetActive(i < products.Length);

				}
				// The frame right after the last product is blanked to mark surprise content, so
				// this needs at least one more frame than there are products.
				if (surpriseContent)
				{
					productItemFrames[products.Length].SetData(null, 0); // surprise
					productItemFrames[products.Length].gameObject.SetActive(true);
				}
				actionTypeImage.sprite = actionTypeSprite;
				harvestButtonText.Key = buttonKey;
				// Plant details are shown only when the object carries a Plant component.
				Map.Plant.Plant plant = selectedGameObject.GetComponent<Map.Plant.Plant>();
				if (plant != null)
				{
					plantDetails.SetData(plant);
					plantDetails.UpdateContent();
				}
				plantDetails.gameObject.SetActive(plant != null);

				UpdateHarvestMessage();
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			LocalizationManager.Instance.onLanguageChanged += UpdateHarvestMessage;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			LocalizationManager.Instance.onLanguageChanged -= UpdateHarvestMessage;
		}

		/// <summary>
		/// Called for its side effect of rewriting messageText; the returned bool is discarded.
		/// </summary>
		private void UpdateHarvestMessage()
		{
			CanHarvest();
		}

		/// <summary>
		/// Builds the status message. With giveGraphicFeedback, it also shakes each failing
		/// requirement widget and plays the denied sound once.
		/// </summary>
		private bool CanHarvest(bool giveGraphicFeedback = false)
		{
			if (selectedGameObject == null || alreadyProcessed)
			{
				return false;
			}
			string message = null;

			// A true result means the time requirement is not met, since it selects the
			// not-enough-time message.
			if (HarvestUtil.CheckTimeReq(selectedSkillReq, selectedTimeReq, selectedIsRecycling))
			{
				message = LocalizationManager.Instance.GetTranslation("NotEnoughTimeMessage");
				if (giveGraphicFeedback)
					UIManager.Shake(requiredTimeBar.gameObject);
			}

			if (HarvestUtil.CheckToolReq(selectedSkillReq))
			{
				// When both checks fail, the time message wins, but both widgets still shake.
				if (message == null)
					message = LocalizationManager.Instance.GetTranslation("RequiredToolMessage");
				if (giveGraphicFeedback)
					UIManager.Shake(toolRequirementIcon.gameObject);
			}

			if (message == null)
			{
				messageText.text = LocalizationManager.Instance.GetTranslation("CanHarvestMessage");
				return true;
			}
			else
			{
				messageText.text = message;
				if (giveGraphicFeedback)
					FMODUnity.RuntimeManager.PlayOneShot(AudioManager.Instance.actionDeniedSound);
				return false;
			}
		}

		/// <summary>
		/// Where a renderer offers an explicit preview sprite, that is used; otherwise the sprite
		/// of its current skin is used.
		/// </summary>
		private Sprite GetPreviewSprite(MapEntityRenderer renderer)
		{
			if (renderer is SimpleRenderer)
			{
				SimpleRenderer sr = (SimpleRenderer)renderer;
				if (sr.GetPreviewSprite() != null)
					return sr.GetPreviewSprite();
				return sr.graphics.GetSkin(sr.skinIndex).GetComponentInChildren<SpriteRenderer>().sprite;
			}
			else if (renderer is MultiCellRenderer)
			{
				MapEntity mapEntity = renderer.GetComponent<MapEntity>();
				MultiCellRenderer mcr = (MultiCellRenderer)renderer;
				// Multi-cell entities use the sprite at the centre cell, found by integer
				// division; a 4x2 footprint reads cell (2,1).
				return mcr.graphics.GetSprites(mapEntity.physicsModel.Width / 2,
											   mapEntity.physicsModel.Height / 2)[0].GetComponent<SpriteRenderer>().sprite;
			}
			else if (renderer is SoilLayerRenderer)
			{
				SoilLayerRenderer slr = (SoilLayerRenderer)renderer;
				return slr.graphics.GetSkin(slr.skinIndex).GetComponent<SpriteRenderer>().sprite;
			}
			else if (renderer is SeasonalRenderer)
			{
				SeasonalRenderer sr = (SeasonalRenderer)renderer;
				if (sr.GetPreviewSprite() != null)
					return sr.GetPreviewSprite();
				return sr.GetGraphics(Village.Village.Instance.levelMap).GetSkin(sr.skinIndex).GetComponent<SpriteRenderer>().sprite;
			}
			else if (renderer is FishRenderer)
			{
				return ((FishRenderer)renderer).seGraphics.GetSkin(0).GetComponent<SpriteRenderer>().sprite;
			}
			else if (renderer is BuildingRenderer)
			{
				// Buildings use their icon rather than a renderer sprite.
				return renderer.GetComponent<Jalmeria.Building.Building>().icon;
			}
			else
			{
				// Any other renderer type logs an error, and the image ends up with a null sprite.
				Debug.LogError("Unmanaged MapEntityRenderer type : " + renderer.GetType());
				return null;
			}
		}

		public void HarvestIfPossible()
		{
			if (CanHarvest(/*giveGraphicFeedback*/true))
			{
				// Uses the cached, unadjusted tool uses and base time, and passes this panel
				// along.
				HarvestUtil.Harvest(VillagerSelector.Instance.SelectedVillager, selectedGameObject, selectedSkillReq, selectedTimeReq, selectedToolUses,
									selectedProducts, this, selectedSurpriseContent);
			}
		}

        public override void UpdateContent()
        {
            // Tooltips are hidden first so none stays open over changing content.
            Utility.HideToolTips(gameObject);
            if(selectedGameObject == null)
            {
                Village.Village.Instance.tabSelector.HideAlternativeContent();
            }
            else
            { 
                // Any selected object without a Harvestable is treated as a Recyclable.
                if(selectedGameObject.GetComponent<Harvestable>() != null)
                {
                    SetData(selectedGameObject.GetComponent<Harvestable>());
                }
                else
                {
                    SetData(selectedGameObject.GetComponent<Recyclable>());
                }
            }
        }
    }
}
