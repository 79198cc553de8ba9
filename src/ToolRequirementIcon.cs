/*
 * Shows one tool requirement: SetData stores the required category, writes the uses count and then
 * refreshes the background and the tooltip. The background compares the requirement with the tool
 * equipped by the villager currently selected in VillagerSelector. While the object is enabled,
 * the tooltip text is rebuilt on every language change, so it follows the stored category rather
 * than being set once.
 */
using Jalmeria.Item.Tool;
using Jalmeria.Localization;
using Jalmeria.Recipe;
using Jalmeria.UI.VillagerUI;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class ToolRequirementIcon : MonoBehaviour
{
    public Image backgroundImage;
    public Sprite okBackgroundSprite;
    public Sprite koBackgroundSprite;
    public Image toolIcon;
    public Sprite handIconSprite;
    public Text requiredUsesText;
    public Text tooltipText;

    /// <summary>
    /// Null means no tool is required: the hand icon and the ok background are shown, and the
    /// tooltip uses the no-tool text, also before SetData has ever run.
    /// </summary>
    private ToolCategory requiredToolCategory;

    private void OnEnable()
    {
        LocalizationManager.Instance.onLanguageChanged += UpdateTooltipText;
    }

    private void OnDisable()
    {
        LocalizationManager.Instance.onLanguageChanged -= UpdateTooltipText;
    }

    public void SetData(ToolCategory toolCategory, int requiredUses)
    {
        this.requiredToolCategory = toolCategory;
        requiredUsesText.text = requiredUses.ToString();
        // The uses count is only visible when a tool category is required.
        requiredUsesText.gameObject.SetActive(toolCategory != null);
        UpdateBackground(false);
        // The background must be updated before the tooltip only in the sense that both read
        // requiredToolCategory, which is assigned first above.
        UpdateTooltipText();
    }

    private void UpdateBackground(bool hovered)
    {
        var equippedToolCategory = RecipeUtility.GetEquippedToolCategory(VillagerSelector.Instance.SelectedVillager);
        // Example: the required category is an axe category and the selected villager holds
        // nothing, so the equipped category differs and the ko sprite is used; a null requirement
        // always gives the ok sprite.
        backgroundImage.sprite = (requiredToolCategory != null && equippedToolCategory != requiredToolCategory) ? koBackgroundSprite : okBackgroundSprite;
        toolIcon.sprite = (requiredToolCategory == null) ? handIconSprite : requiredToolCategory.icon;
    }

    private void UpdateTooltipText()
    {
        if (tooltipText != null)
        {
            if(requiredToolCategory != null)
            {
                // The translated ToolReqTooltip template has its %category% placeholder replaced
                // by the category name translated in the ToolCategory table.
                tooltipText.text = LocalizationManager.Instance.GetTranslation("ToolReqTooltip").Replace("%category%", LocalizationManager.Instance.GetTranslation(requiredToolCategory.name, LocalizationManager.TranslationCateg.ToolCategory));
            }
            else
            {
                tooltipText.text = LocalizationManager.Instance.GetTranslation("NoToolReqTooltip");
            }
        }
    }
}
