/*
 * Fills a grid with tools the selected villager could take. First come the village's item
 * instances that match toolItemGroup, with no owner, then the tools equipped by other villagers,
 * with that villager as owner. Each entry also receives this object. The grid is rebuilt on every
 * enable, and when nothing is listed it is hidden and a message is shown instead.
 */
using Jalmeria.Item;
using Jalmeria.Item.Tool;
using Jalmeria.Localization;
using Jalmeria.Recipe;
using Jalmeria.UI.VillagerUI;
using Jalmeria.Village;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    public class ToolList : MonoBehaviour
    {
        public GridLayoutGroup list;
        public ToolListItem toolListItemPrefab;
        public ItemGroup toolItemGroup;
        public LocalizedUIText noOtherToolText;

        private void OnEnable()
        {
            UpdateContent();
        }

        public void UpdateContent()
        {
            // Clearing first stops each rebuild from adding to the previous entries.
            Utility.RemoveAllChildren(list.gameObject);
            int validToolsNumber = 0;

            var actualTools = RecipeUtility.FilterItemsIndividually(Jalmeria.Village.Village.Instance.GetItemInstances(true), toolItemGroup);
            foreach (ItemInstance actualTool in actualTools)
            {
                var toolListItem = Instantiate(toolListItemPrefab, list.gameObject.transform, false);
                toolListItem.SetData(actualTool, null, gameObject);
                validToolsNumber++;
            }

            foreach (Villager villager in Jalmeria.Village.Village.Instance.Villagers)
            {
                // The selected villager's own tool is skipped, and so is any villager with nothing
                // equipped.
                if (villager != VillagerSelector.Instance.SelectedVillager && villager.EquippedTool != null)
                {
                    var toolListItem = Instantiate(toolListItemPrefab, list.gameObject.transform, false);
                    toolListItem.SetData(villager.EquippedTool, villager, gameObject);
                    validToolsNumber++;
                }
            }

            // At most three columns: two tools give 2 columns, five give 3. With zero tools the
            // grid is hidden instead.
            list.constraintCount = Mathf.Min(3, validToolsNumber);
            list.gameObject.SetActive(validToolsNumber > 0);
            noOtherToolText.gameObject.SetActive(validToolsNumber == 0);
            // Picks between having no tool at all and having none besides the equipped one; this
            // needs a selected villager.
            noOtherToolText.Key = VillagerSelector.Instance.SelectedVillager.EquippedTool == null ? "NoTool" : "NoOtherTool";
        }
    }
}
