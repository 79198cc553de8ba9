using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalmeria.UI
{
	/// <summary>
	/// URL opener for opening a URL from persistenz UI.
	/// <para>The string must be set at the component itself.</para>
	/// </summary>
	public class URLOpener : MonoBehaviour
	{
		/// <summary>
		/// Exposes OpenURL for UI events that pass the URL as an argument.
		/// </summary>
		public URLOpener() : base()
		{
		}

		public void OpenURL(string url)
		{
			Application.OpenURL(url);
		}
	}


	/// <summary>
	/// Click on the component opens the URL
	/// </summary>
	public class URLOpenerOnClick : MonoBehaviour, IPointerClickHandler
	{

		/// <summary>
		/// The URL used on click, set on the component itself.
		/// </summary>
		public string url;

		public URLOpenerOnClick() : base()
		{

		}

		public void OnPointerClick(PointerEventData eventData)
		{
			OpenURL(url);
		}

		public void OpenURL(string url)
		{
			Application.OpenURL(url);
		}
	}
}
