/*
 * Tool data: a category and a timeFactor, default 1, that HarvestUtil uses on matching categories.
 */
using UnityEngine;
using Jalmeria.Item;
using Jalmeria.Item.Material;

namespace Jalmeria.Item.Tool
{
	public class Tool : MonoBehaviour
	{
		public ToolCategory category;
		public float timeFactor = 1f;
	}
}
