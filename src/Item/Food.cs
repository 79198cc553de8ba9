/*
 * Empty marker component with no fields or behaviour.
 */
using UnityEngine;

namespace Jalmeria.Item
{
	public class Food : MonoBehaviour
	{
	}
}
