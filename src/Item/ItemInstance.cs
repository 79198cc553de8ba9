/*
 * Base for a held amount of an Item, with quantity and inWarehouse marked for saving.
 * ReduceQuantity routes through the virtual ChangeQuantity, so subclass overrides also apply to
 * reductions, while the Quantity setter assigns directly and bypasses them.
 */
using UnityEngine;

using ExposeProperty;
using Jalmeria.Attribute;

namespace Jalmeria.Item
{
	public abstract class ItemInstance : ExposableMonobehaviour
	{
		public Item item;
		public bool currentlyInUse;

		[FieldToSave]
		public bool inWarehouse;

		[HideInInspector, SerializeField, FieldToSave]
		public int quantity;

		[ExposeProperty]
		public int Quantity
		{
			get
			{
				return quantity;
			}
			set
			{
				quantity = value;
			}
		}

		public void ReduceQuantity(int amount)
		{
			this.ChangeQuantity(-amount);
		}

		public virtual void ChangeQuantity(int amount)
		{
			this.quantity += amount;
		}
	}
}
