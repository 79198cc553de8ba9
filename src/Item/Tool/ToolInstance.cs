/*
 * Saved use counts; HarvestUtil subtracts from remainingUses and destroys the tool at zero or
 * below.
 */
using UnityEngine;
using Jalmeria.Attribute;

namespace Jalmeria.Item.Tool
{
	public class ToolInstance : MonoBehaviour
	{
		[FieldToSave]
		public int maxUses;

		[FieldToSave]
		public int remainingUses;
	}
}
