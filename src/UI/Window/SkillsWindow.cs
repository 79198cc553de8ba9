/*
 * Window that shows three data lines for one selected skill, with one sub-tab button per skill in
 * the database. Start builds the data lines and the tab buttons once, selects the first tab and
 * then refreshes. OnEnable refreshes only after that first build. A skill can be selected by
 * clicking its tab or by pressing a numbered Category key in Update. Either way the skill is
 * stored, the localized title is updated and the skill is pushed to every data line through
 * UpdateContent.
 */
using FMODUnity;
using Jalmeria.Localization;
using Jalmeria.UI.Tab;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace Jalmeria.UI.Window
{
    public class SkillsWindow : Window
    {
        public SkillDataLine skillDataLinePrefab;
        [SerializeField] public SubTabSelector tabSelector;
        [SerializeField] public SubTabItem tabItemPrefab;
        public GameObject dataLinesContainer;
        public NewInfoNumber newUnlocksNumber;
        public LocalizedUIText selectedSkillName;
        public SubTabItem[] subTabItems;
        public StudioEventEmitter selectTabEventEmitter;
        
        private int newUnlocksQty;
        private Skill selectedSkill;
        private SkillDataLine[] skillDataLines;

        private bool initialized;

        private void Initialize()
        {
            initialized = true;
            // The data lines must exist before the first tab click below, because that click ends
            // in UpdateContent, which iterates this array.
            skillDataLines = new SkillDataLine[3];
            for (var i = 0; i < skillDataLines.Length; i++)
            {
                skillDataLines[i] = Instantiate(skillDataLinePrefab, dataLinesContainer.transform);
            }

            // Replaces any inspector-assigned array and is sized to the skill count, so Update's
            // key loop matches skills by index.
            subTabItems = new SubTabItem[Database.Instance.skills.Length];
            for (int i = 0; i < Database.Instance.skills.Length; i++)
            {
                var skill = Database.Instance.skills[i];
                var tabItem = subTabItems[i] = Instantiate(tabItemPrefab, tabSelector.transform);
                tabItem.transform.SetSiblingIndex(i);
                tabItem.icon.sprite = skill.tabIcon;
                tabItem.toolTipText.Key = LocalizationManager.Instance.GetKey(skill.name, LocalizationManager.TranslationCateg.Skill);
                var spriteState = tabItem.button.spriteState;
                // SpriteState is a struct, so it is copied, edited and assigned back. The selected
                // icon is used for the disabled, pressed and highlighted states.
                spriteState.disabledSprite = spriteState.pressedSprite = spriteState.highlightedSprite = skill.tabIconSelected;
                tabItem.button.spriteState = spriteState;

                // skill and tabItem are declared inside the loop body, so each listener captures
                // its own pair.
                tabItem.button.onClick.AddListener(() =>
                {
                    tabSelector.SelectedTabItem = tabItem;
                    SetSelectedSkill(skill);
                } );

                // Selects skill 0 as the initial content, after the data lines have been created.
                if (i == 0)
                    tabItem.button.onClick.Invoke();
            }
        }

        private void OnEnable()
        {
            // On first activation OnEnable can run before Start, while skillDataLines is still
            // null, so it waits for Initialize.
            if(initialized)
                UpdateContent();
        }

        private void Start()
        {
            Initialize();
            UpdateContent();
        }

        public void SetSelectedSkill(Skill skill)
        {
            selectedSkill = skill;
            selectedSkillName.Key = LocalizationManager.Instance.GetKey(skill.name, LocalizationManager.TranslationCateg.Skill);
            UpdateContent();
        }

        public void UpdateContent()
        {
            for (var i = 0; i < skillDataLines.Length; i++)
            {
                // Each line gets the same skill with its own index, 0 to 2.
                skillDataLines[i].SetData(selectedSkill, i);
            }
        }

        public void SetNewUnlocks(int qty)
        {
        }

        public override void Update()
        {
            base.Update();

            if (InteractionManager.Instance.UIInteractionPermitted)
            {
                for (var i = 0; i < subTabItems.Length; i++)
                {
                    // The key name is built from i + 1. For example, Category2 selects skills[1]
                    // and subTabItems[1]. Only this key path plays the tab sound.
                    if (RebindableInput.GetKeyDown("Category"+(i + 1)))
                    {
                        tabSelector.SelectedTabItem = subTabItems[i];
                        SetSelectedSkill(Database.Instance.skills[i]);
                        selectTabEventEmitter.Play();
                    }
                }
            }
        }
    }
}
