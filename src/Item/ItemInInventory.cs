/*
 * Inventory item that removes and destroys itself through the parent Inventory once a quantity
 * change leaves it at zero or below.
 */
using UnityEngine;
using System;
using Jalmeria.Item;
using Jalmeria.Item.Material;
using Jalmeria.Attribute;

namespace Jalmeria.Item
{
	[Serializable]
	public class ItemInInventory : ItemInstance
	{
		public override void ChangeQuantity(int amount)
		{
			base.ChangeQuantity(amount);
			if (this.Quantity <= 0)
			{
				base.GetComponentInParent<Inventory>().Remove(this);
			}
		}
	}
}
