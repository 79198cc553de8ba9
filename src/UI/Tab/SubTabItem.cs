/*
 * One entry in a sub-tab strip, driven by its Open property. Opening shows the arrow and the
 * content and disables the button, so an open tab can't be clicked again; closing reverses this.
 * SubTabSelector sets Open as its selection changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Jalmeria.Localization;

namespace Jalmeria.UI.Tab
{
  public class SubTabItem : ExposeProperty.ExposableMonobehaviour
  {
    public Image icon;
    public Button button;
    public string titleKey;
    public GameObject content;
    public Image arrow;
    public LocalizedUIText toolTipText;

    [SerializeField, HideInInspector]
    private bool open;
    [ExposeProperty]
    public bool Open
    {
      get { return open; }
      set
      {
        open = value;
        arrow.gameObject.SetActive(open);
        button.interactable = !open;

        // Content is optional; without it only the arrow and button change.
        if (content != null)
        {
          content.gameObject.SetActive(open);
        }
      }
    }
  }
}
