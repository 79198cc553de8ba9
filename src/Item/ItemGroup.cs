/*
 * Empty component type; Item.group refers to instances of it.
 */
using UnityEngine;

namespace Jalmeria.Item
{
	public class ItemGroup : ExposeProperty.ExposableMonobehaviour
	{
	}
}
