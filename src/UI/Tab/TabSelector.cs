/*
 * Manages the main tabs and an optional alternative content panel, with at most one of them
 * showing. Setting SelectedTabItem closes whatever is open, opens the new tab, and updates the
 * title text, the tab-area background and the map's selected tool. Setting the tab that is already
 * selected closes it instead, so a tab toggles. Changes only raise the contentOpened and
 * contentClosed flags, and Update turns them into at most one sound per frame. Village item
 * changes refresh the visible content through UpdateDisplayedContent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.Localization;
using FMODUnity;

namespace Jalmeria.UI.Tab
{
  public class TabSelector : ExposeProperty.ExposableMonobehaviour
  {
    public TabItem[] tabItems;
    public Image tabItemsAreaBackground;
    public Sprite defaultTabItemsAreaBackground;
    public LocalizedUIText tabTitleText;
    public string noTabTitleKey;
    public string selectedTabTitleKey;
    [EventRef]
    public string openSound;
    [EventRef]
    public string closeSound;

    /// <summary>
    /// Raised by any open or close during a frame and cleared in Update, so several changes in one
    /// frame play only one sound.
    /// </summary>
    private bool contentOpened = false;
    private bool contentClosed = false;
    /// <summary>
    /// Panel shown in place of a tab; selecting a tab hides it, and showing it deselects the tab.
    /// </summary>
    private Content.TabContent currentAlternativeContent;

    [SerializeField, HideInInspector]
    private TabItem selectedTabItem;
    [ExposeProperty]
    public TabItem SelectedTabItem
    {
      get { return selectedTabItem; }
      set
      {
        if (selectedTabItem != value)
        {
          if (selectedTabItem != null)
          {
            selectedTabItem.Open = false;
            contentClosed = true;
          }

          // Any tab change, including to null, also hides the alternative content.
          if(currentAlternativeContent != null)
          {
            currentAlternativeContent.gameObject.SetActive(false);
            currentAlternativeContent = null;
            contentClosed = true;
          }

          selectedTabItem = value;

          if (selectedTabItem != null)
          {
            // If the selected tab's object is inactive, the title falls back to noTabTitleKey
            // while the tab is still opened.
            tabTitleText.Key = selectedTabTitleKey = selectedTabItem.gameObject.activeSelf ? selectedTabItem.titleKey : noTabTitleKey;
            selectedTabItem.Open = true;
            contentOpened = true;

            // Tabs without a tool keep the current map tool.
            if (Application.isPlaying && selectedTabItem.mapInteractionTool != null)
              Village.Village.Instance.mapInteractionManager.SetSelectedTool(selectedTabItem.mapInteractionTool);
          }
          else
          {
            tabTitleText.Key = selectedTabTitleKey = noTabTitleKey;

            if (Application.isPlaying)
              Village.Village.Instance.mapInteractionManager.SelectDefaultTool();
          }

          UpdateTabItemsAreaBackground();
        }
        else if (selectedTabItem != null)
        {
          selectedTabItem.Open = false;
          selectedTabItem = null;
          contentClosed = true;
          UpdateTabItemsAreaBackground();
          tabTitleText.Key = selectedTabTitleKey = noTabTitleKey;

          if (Application.isPlaying)
            Village.Village.Instance.mapInteractionManager.SelectDefaultTool();
        }
      }
    }

    void Awake()
    {
    }

    private void Start()
    {
      // Starts with no tab open; a tab serialized as selected is closed here.
      SelectedTabItem = null;

      // Refreshes whatever content is showing whenever village items change.
      Village.Village.Instance.onVillageItemsChanged += UpdateDisplayedContent;
    }

    public void UpdateDisplayedContent()
    {
      if (selectedTabItem != null)
      {
        selectedTabItem.content.UpdateContent();
      }

      if(currentAlternativeContent != null)
      {
        currentAlternativeContent.UpdateContent();
      }
    }

    public void ShowAlternativeContent(Content.TabContent alternativeContent)
    {
      StartCoroutine(AsyncShowAlternativeContent(alternativeContent));
    }

    public IEnumerator AsyncShowAlternativeContent(Content.TabContent alternativeContent)
    {
      // The switch happens on the next frame, after the caller's frame has finished with the old
      // content.
      yield return null;

      HideAlternativeContent();

      // A null argument only hides the current alternative content and leaves the tab selection
      // alone.
      if (alternativeContent != null)
      {
        // Deselecting closes the open tab and selects the default map tool.
        // currentAlternativeContent is already null at this point, so the setter doesn't hide the
        // new panel.
        SelectedTabItem = null;

        currentAlternativeContent = alternativeContent;

        currentAlternativeContent.gameObject.SetActive(true);
        contentOpened = true;
      }
    }

    public void HideAlternativeContent()
    {
      if (currentAlternativeContent != null)
      {
        currentAlternativeContent.gameObject.SetActive(false);
        currentAlternativeContent = null;
        contentClosed = true;
      }
    }

    /// <summary>
    /// Each tab can supply its own background; when no tab is selected the default is shown.
    /// </summary>
    public void UpdateTabItemsAreaBackground()
    {
      if (selectedTabItem == null)
      {
        tabItemsAreaBackground.sprite = defaultTabItemsAreaBackground;
      }
      else
      {
        tabItemsAreaBackground.sprite = selectedTabItem.specificTabItemAreaBackground;
      }
    }

    public Content.TabContent AlternativeContent
    {
      get{return currentAlternativeContent;}
    }

    /// <summary>
    /// Opening wins over closing: switching tabs in one frame raises both flags but plays only the
    /// open sound.
    /// </summary>
    private void Update()
    {
      if(contentOpened)
      {
        RuntimeManager.PlayOneShot(openSound);
      }
      else if(contentClosed)
      {
        RuntimeManager.PlayOneShot(closeSound);
      }

      contentOpened = contentClosed = false;
    }
  }
}
