/*
 * Recyclable crate whose recycle output is its base products followed by its saved content items
 * and quantities. GetRecycleProducts builds that combined array once and caches it.
 * GenerateSurpriseContent fills the contents from surpriseProducts, doubling quantities when the
 * selected villager has the Lucky trait, and clears the cache so the next call rebuilds it.
 */
namespace Jalmeria.Map {
using UnityEngine;
using Jalmeria.Village;
using Jalmeria.Attribute;
using Jalmeria.Recipe;

public class Crate : Recyclable
{

	[FieldToSave]
	public int[] contentQuantities;

	[FieldToSave]
	public ItemOnMap[] contentItems;

	public HarvestProduct[] surpriseProducts;
	private HarvestProduct[] contentProducts;

	public override HarvestProduct[] GetRecycleProducts()
	{
		if (contentProducts == null)
		{
			// Base products fill the first slots and contents follow; e.g. 2 products and 3
			// contents give 5 entries, with index 3 reading content 1.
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
		contentItems = new ItemOnMap[surpriseProducts.Length];
		contentQuantities = new int[surpriseProducts.Length];
		for (int i = 0; i < contentItems.Length; i++)
		{
			contentItems[i] = surpriseProducts[i].itemEntity;
			contentQuantities[i] = surpriseProducts[i].quantity * ( ( UI.VillagerUI.VillagerSelector.Instance.SelectedVillager.HasTrait(Villager.Trait.Lucky)) ? 2 : 1);
		}
		contentProducts = null;
	}
}
}
