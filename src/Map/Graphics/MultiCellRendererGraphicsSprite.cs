/*
 * Stores a per-sprite z index value for multi-cell renderer sprites.
 */
namespace Jalmeria.Map.Graphics {
using UnityEngine;
using Jalmeria.Save;
using Jalmeria.Village;

public class MultiCellRendererGraphicsSprite : MonoBehaviour
{
	public float zIndex;
}
}
