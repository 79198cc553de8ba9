/*
 * Holds an array of MaterialAttribute components.
 */
using UnityEngine;

namespace Jalmeria.Item.Material
{
	public class MaterialGroup : MonoBehaviour
	{
		public MaterialAttribute[] attributes;
	}
}
