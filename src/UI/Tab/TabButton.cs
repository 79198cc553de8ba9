/*
 * Hover handler for a tab: shows the hovered tab's title on enter and restores the selected tab's
 * title on exit. Both references come from the inspector and are not null-checked here.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Jalmeria.Localization;

namespace Jalmeria.UI.Tab
{
  public class TabButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
  {
    public TabSelector tabSelector;
    public TabItem tabItem;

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
