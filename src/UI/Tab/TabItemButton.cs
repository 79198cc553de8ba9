/*
 * Hover handler that finds its TabSelector and TabItem among its parents in Awake. It shows the
 * hovered tab's title on enter and restores the selected tab's title on exit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Jalmeria.Localization;

namespace Jalmeria.UI.Tab
{
  public class TabItemButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
  {
    TabSelector tabSelector;
    TabItem tabItem;

    void Awake()
    {
      tabSelector = GetComponentInParent<TabSelector>();
      tabItem = GetComponentInParent<TabItem>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
      // Without a parent selector the hover does nothing.
      if(tabSelector != null)
        tabSelector.tabTitleText.Key = tabItem.titleKey;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
      if (tabSelector != null)
        tabSelector.tabTitleText.Key = tabSelector.selectedTabTitleKey;
    }
  }
}
