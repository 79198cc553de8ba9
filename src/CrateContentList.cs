/*
 * Holds a configurable array of harvest products for crates to draw from.
 */
using UnityEngine;
using Jalmeria.Recipe;

public class CrateContentList : MonoBehaviour
{
	public HarvestProduct[] contents;
}
