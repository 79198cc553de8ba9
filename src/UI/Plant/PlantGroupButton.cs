/*
 * A plant group button that, when clicked, passes itself to the PlantTabContent found among its
 * parents, which handles the selection.
 */
using Jalmeria.Recipe;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Plant
{
    public class PlantGroupButton : MonoBehaviour
    {
        public Image icon;
        public Sprite defaultIcon;
        public Sprite selectedIcon;
        public PlantRecipeList plantRecipeList;
        public bool useBigButton;

        private Tab.Content.PlantTabContent plantTabContent;

        private void Awake()
        {
            // Looked up once in Awake, so the button must sit under a PlantTabContent before Click
            // runs.
            plantTabContent = GetComponentInParent<Tab.Content.PlantTabContent>();
        }

        public void Click()
        {
            plantTabContent.SetSelectedGroupButton(this);
        }
    }
}
