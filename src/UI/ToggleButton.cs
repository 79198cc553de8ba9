/*
 * Forwards a pointer click to the nearest ToggleButtonGroup on this object or its parents, passing
 * the Button on this same object.
 */
using Jalmeria.Village;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalmeria.UI
{
	public class ToggleButton : MonoBehaviour, IPointerClickHandler
	{
		public void OnPointerClick(PointerEventData eventData)
		{
            GetComponentInParent<ToggleButtonGroup>().OnClick(GetComponent<Button>());
		}
	}
}
