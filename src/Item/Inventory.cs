/*
 * Holds a list of items parented under this object's transform; Add reparents without keeping
 * world position, and Remove drops the item from the list and destroys its GameObject.
 */
using UnityEngine;

using System.Collections.Generic;
using ExposeProperty;
using Jalmeria.Item;
using Jalmeria.Item.Material;
using Jalmeria.Attribute;

namespace Jalmeria.Item
{
	public class Inventory : MonoBehaviour
	{
		public List<ItemInInventory> items;

		public void Add(ItemInInventory item)
		{
			items.Add(item);
			item.transform.SetParent(this.transform, false);
		}

		public void Remove(ItemInInventory item)
		{
			items.Remove(item);
			Destroy(item.gameObject);
		}
	}
}
