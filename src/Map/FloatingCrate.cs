/*
 * Recyclable crate whose output is its base products followed by its saved content items and
 * quantities, cached after the first build. GenerateSurpriseContent picks a random number of
 * contents between the GameConstants minimum and maximum, inclusive. It adds a bonus count when
 * the selected villager is Lucky, and draws distinct items from the current level's crate content
 * list.
 */
namespace Jalmeria.Map {
using UnityEngine;
using Jalmeria.Village;
using Jalmeria.Attribute;
using Jalmeria.Recipe;

public class FloatingCrate : Recyclable
{
	[FieldToSave]
	public int[] contentQuantities;

	[FieldToSave]
	public ItemOnMap[] contentItems;

	private HarvestProduct[] contentProducts;

	public override HarvestProduct[] GetRecycleProducts()
	{
		if (contentProducts == null)
		{
			// Base products come first; e.g. 1 base product and 2 contents give 3 entries, with
			// content 0 at index 1.
			contentProducts = new HarvestProduct[contentQuantities.Length + products.Length];
			for (int i = 0; i < contentProducts.Length; i++)
			{
                if (i < products.Length)
                {
                    contentProducts[i] = products[i];
                }
                else
                {
                    contentProducts[i] = new HarvestProduct();
                    contentProducts[i].itemEntity = contentItems[i - products.Length];
                    contentProducts[i].quantity = contentQuantities[i - products.Length];
                }
			}
		}

		return contentProducts;
	}

	public override void GenerateSurpriseContent()
	{
		int numContents = UnityEngine.Random.Range(GameConstants.Instance.minCrateContents, GameConstants.Instance.maxCrateContents + 1);

		if( Jalmeria.UI.VillagerUI.VillagerSelector.Instance.SelectedVillager.HasTrait(Villager.Trait.Lucky))
		{
			numContents += GameConstants.Instance.luckyBonusCrateContents;
		}

		contentItems = new ItemOnMap[numContents];
		contentQuantities = new int[numContents];

		CrateContentList list = LevelController.Instance.currentLevelData.crateContentList;

		for (int i = 0; i < contentItems.Length; i++)
		{
			HarvestProduct randomHarvest = null;
			// Draws repeat until an item not already chosen comes up; items are compared by
			// reference, and slots not yet filled are still null.
			while (randomHarvest == null)
			{
				randomHarvest = list.contents[UnityEngine.Random.Range(0, list.contents.Length)];
				
				for (int j = 0; j < contentItems.Length && randomHarvest != null; j++)
				{
					if (randomHarvest.itemEntity == contentItems[j])
					{
						randomHarvest = null;
					}
				}
			}

			contentItems[i] = randomHarvest.itemEntity;
			contentQuantities[i] = randomHarvest.quantity;
		}

		contentProducts = null;

	}
}
}
