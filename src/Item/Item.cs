/*
 * Item definition data: icon, encumbering value, item group and a linked MapEntity.
 */
using UnityEngine;

using ExposeProperty;
using Jalmeria.Map;

namespace Jalmeria.Item
{
	public class Item : ExposableMonobehaviour
	{
		public Sprite icon;
		public int encumbering;
		public ItemGroup group;

		public Jalmeria.Map.MapEntity mapEntity;
	}
}
