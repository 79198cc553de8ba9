/*
 * Shows a sub-tab's title while the pointer is over its button and restores the selected tab's
 * title on exit. The selector and the item are found among the parents in Awake, so the button
 * must sit under both.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Jalmeria.Localization;

namespace Jalmeria.UI.Tab
{
  public class SubTabItemButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
  {
    SubTabSelector tabSelector;
    SubTabItem tabItem;

    void Awake()
    {
      tabSelector = GetComponentInParent<SubTabSelector>();
      tabItem = GetComponentInParent<SubTabItem>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
      tabSelector.tabTitleText.Key = tabItem.titleKey;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
      tabSelector.tabTitleText.Key = tabSelector.selectedTabTitleKey;
    }
  }
}
