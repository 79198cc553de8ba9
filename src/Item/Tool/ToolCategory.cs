/*
 * Tool category with an icon; HarvestUtil compares tools against it by reference.
 */
using UnityEngine;

namespace Jalmeria.Item.Tool
{
	public class ToolCategory : MonoBehaviour
	{
		public Sprite icon;
	}
}
