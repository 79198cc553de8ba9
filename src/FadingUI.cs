/*
 * Fades a UI object and its child Graphics in and out with DOTween, activating it before a fade-in
 * and deactivating it once a fade-out ends. FadeIn and FadeOut pass overridable authorization
 * checks, record the direction in lastFadeCallIsOut, and give a target alpha to FadeTo. FadeTo
 * tweens each child Graphic and schedules a named method through Invoke. ToggleFade picks the
 * direction from that same flag.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.UI.VillagerUI;
using DG.Tweening;
using Jalmeria.UI;
using Jalmeria.Audio;

public class FadingUI : MonoBehaviour
{
	private const float FADE_DURATION = 0.15f;
	public float maxAlpha = 1;
	/// <summary>
	/// -1 selects FADE_DURATION; any other value, including 0, replaces it.
	/// </summary>
	public float specialFadeDuration = -1;
	protected bool lastFadeCallIsOut = true;

	private bool firstCall = true;

	public virtual void FadeIn()
	{
		CheckFirstCall();
		if (IsFadeInAuthorized())
		{
			lastFadeCallIsOut = false;
			gameObject.SetActive(true);
			FadeTo(maxAlpha, Ease.OutSine);
		}
	}

	protected virtual bool IsFadeInAuthorized()
	{
        return true;
    }

	protected virtual bool IsFadeOutAuthorized()
	{
		return true;
	}

	private void CheckFirstCall()
	{
		if (firstCall)
		{
			/// force middle alpha to 0 first to prevent display before fade in 
            firstCall = false;
			// Without includeInactive, only Graphics on active children are zeroed here.
			Graphic[] fadingGraphics = GetComponentsInChildren<Graphic>();
			foreach (Graphic graphic in fadingGraphics)
			{
				graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, 0);
			}
		}
	}

	public virtual void FadeOut()
	{
		if (IsFadeOutAuthorized())
		{
			var interactionBlocker = GetComponent<UseInteractionBlocker>();
			if (interactionBlocker != null)
				interactionBlocker.InteractionBlocker.ReleaseBlocker(interactionBlocker);

			lastFadeCallIsOut = true;
			FadeTo(0, Ease.InSine, "SetInactive");
		}
	}

	public void FadeTo(float value, Ease ease, string callback = null)
	{
        float fadeDuration = specialFadeDuration == -1 ? FADE_DURATION : specialFadeDuration;
        Graphic[] fadingGraphics = GetComponentsInChildren<Graphic>(true);
		foreach (Graphic graphic in fadingGraphics)
		{
            FadingUIMaxAlpha maxAlphaScript = graphic.GetComponent<FadingUIMaxAlpha>();
			// A FadingUIMaxAlpha caps the target alpha: fading in to 1 with a cap of 0.6 tweens to
			// 0.6. Its notAffected flag skips the Graphic entirely.
			if(maxAlphaScript == null || !maxAlphaScript.notAffected)
                graphic.DOFade(maxAlphaScript == null ? value :
                        Mathf.Min(value, maxAlphaScript.maxAlpha),
                        fadeDuration).SetEase(ease);
        }
		if(callback != null)
			Invoke(callback, fadeDuration);
	}

	private void SetInactive()
	{
		// A FadeIn during the fade-out delay clears the flag, so the scheduled deactivation does
		// nothing.
		if(lastFadeCallIsOut)
		{
			gameObject.SetActive(false);
		}
	}

	public void ToggleFade()
	{
		if(lastFadeCallIsOut)
		{
			FadeIn();
		}
		else
		{
			FadeOut();
		}
	}
}
