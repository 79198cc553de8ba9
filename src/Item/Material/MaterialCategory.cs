/*
 * Material category component carrying a reference to a MaterialGroup.
 */
using UnityEngine;

namespace Jalmeria.Item.Material
{
	public class MaterialCategory : MonoBehaviour
	{
		public MaterialGroup group;
	}
}
