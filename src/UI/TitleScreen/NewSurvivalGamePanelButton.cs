/*
 * Base for new-game option buttons: plays the audio manager's click sound on click and its
 * mouse-over sound on hover, as FMOD one-shots.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using FMODUnity;
using Jalmeria.Audio;

namespace Jalmeria.UI.TitleScreen
{
  public class NewSurvivalGamePanelButton : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler
  {
    public void OnPointerClick(PointerEventData eventData)
    {
      RuntimeManager.PlayOneShot(AudioManager.Instance.clickSound);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
      RuntimeManager.PlayOneShot(AudioManager.Instance.mouseOverSound);
    }
  }
}
