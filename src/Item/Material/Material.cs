/*
 * Tags an item with a material category and essence; ItemList.Find matches on both.
 */
using UnityEngine;

using ExposeProperty;
using Jalmeria.Attribute;

namespace Jalmeria.Item.Material
{
	public class Material : MonoBehaviour
	{
		public MaterialCategory category;
		public MaterialEssence essence;
	}
}
