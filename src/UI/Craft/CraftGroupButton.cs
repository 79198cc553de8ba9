/*
 * Button for one item group in the crafting tab. On Awake it finds the enclosing craft tab
 * content, and when clicked it reports itself there as the selected group.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Craft
{
	public class CraftGroupButton : MonoBehaviour
	{
		public Image icon;
		public Sprite defaultIcon;
		public Sprite selectedIcon;
		public Jalmeria.Recipe.CraftRecipeList craftRecipeList;
		public Item.ItemGroup itemGroup;

		private Tab.Content.CraftTabContent craftTabContent;

		void Awake()
		{
			craftTabContent = GetComponentInParent<Tab.Content.CraftTabContent>();
		}

		public void Click()
		{
			craftTabContent.SetSelectedGroupButton(this);
		}
	}
}
