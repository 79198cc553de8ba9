/*
 * Base for tab panels: subclasses refresh themselves in UpdateContent, and disabling a panel hides
 * its tooltips and resets scroll-view hover state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Tab.Content
{
  public abstract class TabContent : MonoBehaviour
  {
    public FadingUI fadingUI;

    public abstract void UpdateContent();

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
      Utility.HideToolTips(gameObject);
      JalmeriaScrollView.SetMouseExitScrollView();
    }
  }
}
