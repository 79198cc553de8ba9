/*
 * Closes this panel on the Cancel input, unless an existing interaction manager forbids UI
 * interaction or blocks this object.
 */
using UnityEngine;

namespace Jalmeria.UI
{
  public class SurvivalTeamSelectionPanel : MonoBehaviour
  {
    public void Update()
    {
      if (InteractionManager.Instance == null || (InteractionManager.Instance.UIInteractionPermitted && !InteractionManager.Instance.IsBlocked(gameObject)))
      {
        if (RebindableInput.GetKeyDown("Cancel"))
        {
          gameObject.SetActive(false);
        }
      }
    }
  }
}
