/*
 * A main tab whose Open state swaps its icon and fades its content in or out. TabSelector sets
 * Open and also reads the map tool and the area background stored here. Each frame, while UI
 * interaction is permitted and no interaction blocker is enabled, pressing the tab's shortcut
 * input selects the tab through its TabSelector.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Jalmeria.Localization;
using Jalmeria.Audio;

namespace Jalmeria.UI.Tab
{
  public class TabItem : ExposeProperty.ExposableMonobehaviour, IPointerEnterHandler, IPointerExitHandler
  {
    public Image icon;
    public Sprite defaultIcon;
    public Sprite selectedIcon;
    public Sprite specificTabItemAreaBackground;
    public string titleKey;
    public Content.TabContent content;
    public Village.Manager.AbstractMapInteractionTool mapInteractionTool;
    public TabSelector tabSelector;
    public string shortcut;

    [SerializeField, HideInInspector]
    private bool open;
    [ExposeProperty]
    public bool Open
    {
      get { return open; }
      set
      {
        // Setting the same value again does nothing, so a running fade isn't restarted.
        if (open != value)
        {
          open = value;

          icon.sprite = open ? selectedIcon : defaultIcon;

          if (open)
          {
            content.fadingUI.FadeIn();
          }
          else
          {
            content.fadingUI.FadeOut();
          }
        }
      }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    #region Shortcuts
    private void Update()
    {
      if (InteractionManager.Instance.UIInteractionPermitted && InteractionManager.Instance.EnabledInteractionBlockerCount == 0)
      {
        if (RebindableInput.GetKeyDown(shortcut))
        {
          // Pressing the shortcut of the tab that is already selected hits TabSelector's same-item
          // branch, which closes the tab, so the key toggles it.
          tabSelector.SelectedTabItem = this;
          // Clears any tooltip that was shown before the switch.
          ToolTipLayer.Instance.ClearLayer();
        }
      }
    }
    #endregion
  }
}
