/*
 * Empty component; MaterialGroup.attributes holds an array of these.
 */
using UnityEngine;

namespace Jalmeria.Item.Material
{
	public class MaterialAttribute : MonoBehaviour
	{
	}
}
