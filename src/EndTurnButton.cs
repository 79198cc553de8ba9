/*
 * Drives the end-turn control. Hovering fades a highlight image in and out without end, and
 * leaving kills that loop and fades the highlight out. The rebindable EndTurn key, or a direct
 * call to TryEndTurn, ends the turn when the village allows it. Ending the turn turns hover off
 * and blocks UI interaction, so Update ignores the key while that flag stays false.
 */
using Jalmeria;
using Jalmeria.Village;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EndTurnButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Image bgWithLight;
    public float duration = .25f;
    public bool mouseOverEnabled = true;
    /// <summary>
    /// Handle to the looping fade. Kept so that leaving the button can stop it.
    /// </summary>
    private Tween yoyoTween;

    public bool MouseOverEnabled
    {
        get { return mouseOverEnabled; }
        set { mouseOverEnabled = value; }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (mouseOverEnabled)
            yoyoTween = bgWithLight.DOFade(1, duration).SetLoops(-1, LoopType.Yoyo);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        StopYoyoTweenAndFadeOut();
    }

    public void StopYoyoTweenAndFadeOut()
    {
        // The loop is killed first so it doesn't keep fighting the fade-out tween for the same
        // alpha.
        yoyoTween.Kill();
        bgWithLight.DOFade(0, duration).SetEase(Ease.InOutSine);
    }

    void Update()
    {
        if (InteractionManager.Instance.UIInteractionPermitted && InteractionManager.Instance.EnabledInteractionBlockerCount == 0) {
            if (RebindableInput.GetKeyDown("EndTurn"))
                TryEndTurn();
        }
    }

    public void TryEndTurn()
    {
        if (Village.Instance.CanEndTurn()) {
            EndTurn();
        }
    }

    public void EndTurn()
    {
        // Hover is switched off so later pointer enters start no new loop. Nothing in this class
        // turns it back on.
        mouseOverEnabled = false;
        Village.Instance.EndTurn();
        InteractionManager.Instance.SetUIInteractionPermitted(false);
    }
}
