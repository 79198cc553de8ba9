/*
 * Lookup over a list of Item definitions: Find returns the first item whose Material matches both
 * category and essence by reference, skipping items without one, or null.
 */
using UnityEngine;

using Jalmeria.Item.Material;
using Jalmeria.Item.Tool;
using System.Collections.Generic;

namespace Jalmeria.Item
{
	public class ItemList : MonoBehaviour
	{
		public List<Item> items;

		public Item Find(MaterialCategory category, MaterialEssence essence)
		{
			foreach (Item item in this.items)
			{
				Material.Material material = item.GetComponent<Material.Material>();
				if (material != null && material.essence == essence && material.category == category)
				{
					return item;
				}
			}
			return null;
		}
	}
}
