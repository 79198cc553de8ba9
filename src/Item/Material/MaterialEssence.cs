/*
 * Material essence with a MaterialGroup reference and float attribute values.
 */
using UnityEngine;

namespace Jalmeria.Item.Material
{
	public class MaterialEssence : MonoBehaviour
	{
		public MaterialGroup group;
		public float[] attributeValues;
	}
}
