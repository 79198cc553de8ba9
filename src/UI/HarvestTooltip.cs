/*
 * Shows a hover tooltip for a map object that can be harvested or recycled, and lets the selected
 * villager act on it. Both public SetData overloads read values from a Harvestable or an
 * IRecyclable and pass them to one private SetData. That method caches the values in fields, fills
 * the child widgets, places the panel beside the mouse and starts a DOTween delay before showing
 * it. HarvestIfPossible checks the cached requirements again, shakes the widgets that fail, and on
 * success hands the cached values to HarvestUtil.Harvest. PreventAppearance clears the selection
 * and cancels any pending show.
 */
using DG.Tweening;
using FMODUnity;
using Jalmeria.Audio;
using Jalmeria.Localization;
using Jalmeria.Recipe;
using Jalmeria.UI.Time;
using Jalmeria.UI.VillagerUI;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;
using static Jalmeria.Localization.LocalizationManager;

namespace Jalmeria.UI
{
    public class HarvestTooltip : MonoBehaviour
    {
        public HarvestDetailsPanel harvestDetailsPanel;
        public LocalizedUIText      nameText;
        public Image                actionTypeImage;
        public Sprite               harvestActionSprite;
        public Sprite               recycleActionSprite;
        public RequiredSkillIcon    requiredSkillIcon;
        public RequiredTimeBar      requiredTimeBar;
        public ToolRequirementIcon  toolRequirementIcon;
        public ProductItemFrame[]   productItemFrames;
        public float                appearanceDelay;
        public int                  xMargin;
        public int                  yMargin;

        private GameObject      selectedGameObject;
        /// <summary>
        /// Set by every SetData call, even when the rest of the cached state is kept. While it is
        /// true, CanHarvest returns false and UpdateGraphicFeedback does nothing.
        /// </summary>
        private bool            alreadyProcessed;
        private SkillRequirement        selectedSkillReq;
        private int             selectedTimeReq;
        private int             selectedToolUses;
        private bool            selectedSurpriseContent;
        private bool            selectedIsRecycling;
        private HarvestProduct[]       selectedProducts;
        /// <summary>
        /// Holds the one pending delayed Show. It is killed before a new sequence replaces it, so
        /// only the latest hover can open the panel.
        /// </summary>
        private Sequence        currentSequence;

        public GameObject SelectedGameObject { get { return selectedGameObject; } }

        /// <summary>
        /// Refreshes only the processed flag from the selected object and leaves the widgets and
        /// cached requirements as they are. When the object has no Harvestable, it must carry an
        /// IRecyclable.
        /// </summary>
        public void UpdateInfo()
        {
            if (selectedGameObject != null)
            {
                var harvestable = selectedGameObject.GetComponent<Harvestable>();
                if (harvestable != null)
                    alreadyProcessed = harvestable.harvested;
                else
                    alreadyProcessed = selectedGameObject.GetComponent<IRecyclable>().IsRecycled();
            }
        }

        public void SetData(Harvestable harvestable)
        {
            // A plain harvest never has surprise content and is not recycling, so both flags are
            // passed as false.
            SetData(harvestable.gameObject,
                    harvestable.name,
                    harvestActionSprite,
                    harvestable.skillRequirement,
                    harvestable.time,
                    harvestable.requiredToolUses,
                    harvestable.products,
                    false,
                    harvestable.harvested,
                    false);
        }
        public void SetData(IRecyclable recyclable)
        {
            // The cast reaches the GameObject, so the IRecyclable has to be implemented by a
            // component.
            SetData(((MonoBehaviour)recyclable).gameObject,
                    recyclable.GetName(),
                    recycleActionSprite,
                    recyclable.GetRecycleSkillRequirement(),
                    recyclable.GetRecycleTime(),
                    recyclable.GetRecycleRequiredToolUses(),
                    recyclable.GetRecycleProducts(),
                    recyclable.HasSurpriseContent(),
                    recyclable.IsRecycled(),
                    true);
        }

        private void SetData(GameObject selectedGameObject,
                             string name,
                             Sprite actionTypeSprite,
                             SkillRequirement skillRequirement,
                             int requiredTime,
                             int requiredToolUses,
                             HarvestProduct[] products,
                             bool surpriseContent,
                             bool alreadyProcessed,
                             bool isRecycling)
        {
            this.alreadyProcessed = alreadyProcessed;

            // For an object that is already processed, nothing else changes: the previous
            // selection, widget contents and position stay, and no new appearance is scheduled.
            if (!alreadyProcessed)
            {
                this.selectedGameObject = selectedGameObject;
                selectedSkillReq = skillRequirement;
                selectedTimeReq = requiredTime;
                selectedProducts = products;
                selectedToolUses = requiredToolUses;
                selectedSurpriseContent = surpriseContent;
                selectedIsRecycling = isRecycling;

                nameText.Key = LocalizationManager.Instance.GetKey(name, TranslationCateg.MapEntity);
                actionTypeImage.sprite = actionTypeSprite;

                requiredSkillIcon.SetData(skillRequirement.skill, skillRequirement.minLevel);
                // The bar gets both the villager-adjusted time from HarvestUtil.GetRequiredTime
                // and the raw cached time.
                requiredTimeBar.SetTime(HarvestUtil.GetRequiredTime(VillagerSelector.Instance.SelectedVillager, skillRequirement, selectedTimeReq, isRecycling),
                                        selectedTimeReq,
                                        skillRequirement.skill);
                // A Clumsy villager sees double the tool uses, so 3 becomes 6. selectedToolUses
                // still keeps the undoubled 3. When the skill is null, no tool is shown.
                toolRequirementIcon.SetData(skillRequirement.skill == null ? null : skillRequirement.skill.requireTool, requiredToolUses * (VillagerSelector.Instance.SelectedVillager.HasTrait(Villager.Trait.Clumsy) ? 2 : 1));
                for (int i = 0; i < productItemFrames.Length; i++)
                {
                    if (i < products.Length)
                    {
                        productItemFrames[i].SetData(products[i].itemEntity.item, products[i].quantity);
                    }
                    // Frames past the last product are hidden. With 2 products and 4 frames,
                    // frames 2 and 3 are turned off.
                    productItemFrames[i].gameObject.SetActive(i < products.Length);
                }
                if (surpriseContent)
                {
                    // The surprise slot is the frame just after the last product, with a null
                    // item. This needs more frames than products, or the index is out of range.
                    productItemFrames[products.Length].SetData(null, 0);
                    productItemFrames[products.Length].gameObject.SetActive(true);
                }

                // Position
                Vector2 mousePos = Input.mousePosition;
                Rect rect = ((RectTransform)transform).rect;
                // The panel moves to the left of the cursor when it would pass the right edge.
                // Example: width 1920, mouse x 1800, margin 10, rect width 300 gives 2110 > 1920,
                // so x becomes 1800 − 310 = 1490.
                if (mousePos.x + xMargin + rect.width > Screen.width)
                {
                    mousePos.x -= rect.width + xMargin;
                }
                else
                {
                    mousePos.x += xMargin;
                }
                // y is set half the panel height above the mouse, then clamped between rect.height
                // and Screen.height. Example: height 200 and mouse y 50 give 150, which is raised
                // to 200.
                mousePos.y = Mathf.Min(Screen.height, Mathf.Max(rect.height, mousePos.y + rect.height / 2f));
                transform.position = mousePos;
                // Highlights the hovered object, passing the current CanHarvest result as the
                // second flag.
                UpdateGraphicFeedback();

                StartAppearanceDelay();
            }
        }

        public void StartAppearanceDelay()
        {
            StopCurrentSequence();
            currentSequence = DOTween.Sequence();
            // Show runs only after appearanceDelay seconds. PreventAppearance before then kills
            // it, so the panel never opens.
            currentSequence.AppendInterval(appearanceDelay);
            currentSequence.AppendCallback(Show);
        }

        private void StopCurrentSequence()
        {
            if (currentSequence != null)
            {
                currentSequence.Kill();
                currentSequence = null;
            }
        }

        public void PreventAppearance()
        {
            // The highlight is cleared before the selection is nulled, because SetGraphicFeedback
            // needs the object.
            HarvestUtil.SetGraphicFeedback(selectedGameObject, false, false);
            StopCurrentSequence();
            selectedGameObject = null;
            gameObject.SetActive(false);
        }

        private void Show()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Both checks always run so that the time bar and the tool icon can each shake. The denied
        /// sound plays only once.
        /// </summary>
        private bool CanHarvest(bool giveGraphicFeedback = false)
        {
            if (selectedGameObject == null || alreadyProcessed)
            {
                return false;
            }

            bool canHarvest = true;
            // A true result from HarvestUtil.CheckTimeReq or CheckToolReq means the requirement
            // blocks the action.
            if (HarvestUtil.CheckTimeReq(selectedSkillReq, selectedTimeReq, selectedIsRecycling))
            {
                canHarvest = false;
                if (giveGraphicFeedback)
                {
                    UIManager.Shake(requiredTimeBar.gameObject);
                }
            }
            if (HarvestUtil.CheckToolReq(selectedSkillReq))
            {
                canHarvest = false;
                if (giveGraphicFeedback)
                {
                    UIManager.Shake(toolRequirementIcon.gameObject);
                }
            }

            if (!canHarvest && giveGraphicFeedback)
            {
                RuntimeManager.PlayOneShot(AudioManager.Instance.actionDeniedSound);
            }
            return canHarvest;
        }

        public bool HarvestIfPossible()
        {
            if (CanHarvest(true))
            {
                HarvestUtil.Harvest(VillagerSelector.Instance.SelectedVillager,
                                    selectedGameObject,
                                    selectedSkillReq,
                                    selectedTimeReq,
                                    selectedToolUses,
                                    selectedProducts,
                                    harvestDetailsPanel,
                                    selectedSurpriseContent);
                // Hiding here clears the selection, so further calls return false until SetData
                // picks an object again.
                PreventAppearance();
                return true;
            }
            return false;
        }

        private void UpdateGraphicFeedback()
        {
            if (selectedGameObject != null && !alreadyProcessed)
                HarvestUtil.SetGraphicFeedback(selectedGameObject, true, CanHarvest());
        }

        /// <summary>
        /// Rebuilds the tooltip from the current selection through the full SetData path, which
        /// also repositions the panel at the mouse and restarts the appearance delay.
        /// selectedGameObject must be non-null, so this cannot follow PreventAppearance.
        /// </summary>
        public void UpdateContent()
        {
            if(selectedGameObject.GetComponent<Harvestable>() != null)
            {
                SetData(selectedGameObject.GetComponent<Harvestable>());
            }
            else
            {
                SetData(selectedGameObject.GetComponent<IRecyclable>());
            }
        }
    }
}
