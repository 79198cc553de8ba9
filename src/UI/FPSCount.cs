/*
 * Shows a smoothed frame rate by averaging unscaled frame time with weight 0.1, then inverting and
 * rounding it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI
{
	public class FPSCount : MonoBehaviour
	{

		public Text text;
		private float deltaTime = 0.0f;

		void Update()
		{
			deltaTime += (UnityEngine.Time.unscaledDeltaTime - deltaTime) * 0.1f;
			text.text = Mathf.RoundToInt(1.0f / deltaTime).ToString();
		}
	}
}
