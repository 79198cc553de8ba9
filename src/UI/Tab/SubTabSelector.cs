/*
 * Keeps at most one child SubTabItem open and mirrors that choice in a title text. Setting
 * SelectedTabItem closes the old item, opens the new one, stores its title key as
 * selectedTabTitleKey (which hover buttons restore on exit) and notifies the listeners. Setting
 * null shows noTabTitleKey and, in play mode, returns the map to its default tool. Start selects
 * the first child item.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Jalmeria.Localization;

namespace Jalmeria.UI.Tab
{
  public class SubTabSelector : ExposeProperty.ExposableMonobehaviour
  {
    public delegate void OnTabItemSelected(SubTabItem selectedItem);

    public GameObject tabs;
    public LocalizedUIText tabTitleText;
    public string noTabTitleKey;
    public string selectedTabTitleKey;

    public OnTabItemSelected tabItemSelectionListeners;

    [SerializeField, HideInInspector]
    private SubTabItem selectedTabItem;
    [ExposeProperty]
    public SubTabItem SelectedTabItem
    {
      get { return selectedTabItem; }
      set
      {
        // Reassigning the current item does nothing, so listeners fire only on real changes.
        if (selectedTabItem != value)
        {
          if (selectedTabItem != null)
          {
            selectedTabItem.Open = false;
          }

          selectedTabItem = value;

          if (selectedTabItem != null)
          {
            if (tabTitleText != null)
              tabTitleText.Key = selectedTabTitleKey = selectedTabItem.titleKey;

            selectedTabItem.Open = true;
          }
          else
          {
            if (tabTitleText != null)
              tabTitleText.Key = selectedTabTitleKey = noTabTitleKey;

            // The village is only touched in play mode.
            if (Application.isPlaying)
              Village.Village.Instance.mapInteractionManager.SelectDefaultTool();
          }

          if (tabItemSelectionListeners != null)
          {
            tabItemSelectionListeners(selectedTabItem);
          }
        }
      }
    }

    public int SelectedTabItemIndex
    {
      set
      {
        // Indexes active children in hierarchy order, since inactive ones are left out by default;
        // an out-of-range index throws.
        SelectedTabItem = GetComponentsInChildren<SubTabItem>()[value];
      }
    }

    void Awake()
    {
    }

    private void Start()
    {  
      SelectedTabItem = GetComponentInChildren<SubTabItem>();
    }
  }
}
