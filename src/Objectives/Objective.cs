/*
 * Base component for objectives: subclasses attach event handlers in Enable, detach them in
 * Disable, and set Completed, which calls objectiveCompleteListeners so ObjectiveManager can
 * react. It also builds display text from a localization key, optionally substituting one code
 * with a rebound key name or another translation. The requirement, win and defeat fields are read
 * by ObjectiveManager to decide when the objective is revealed and whether completing it ends the
 * game.
 */
using UnityEngine;
using Jalmeria.Localization;
using Jalmeria.UI;
namespace Jalmeria.Objectives {
    public abstract class Objective : MonoBehaviour
    {
        public delegate void OnInfoChange();
        public delegate void OnObjectiveComplete(Objective objective);
        public enum ReplaceByType
        {
            KeyboardKey,
            LocalizationKey
        }

        public string textKey;
        /// <summary>
        /// Objectives that must be completed before ObjectiveManager reveals this one; an empty
        /// array reveals it at once.
        /// </summary>
        public Objective[] requirements;

        public OnObjectiveComplete objectiveCompleteListeners;
        public OnInfoChange onInfoChange;
        public GameObject customUIPanelPrefab;

        public bool requiredToWin;
        public bool gameLostIfCompleted;
        public string gameLostMessageKey;

        public string replaceCode;
        public string replaceBy;
        public ReplaceByType replaceByType;

        /// <summary>
        /// Setting true calls the listeners on every assignment, even when already completed;
        /// setting false calls nothing.
        /// </summary>
        public bool Completed
        {
            get
            {
                return completed;
            }
            set
            {
                completed = value;
                if (completed)
                {
                    if(objectiveCompleteListeners != null)
                    {
                        objectiveCompleteListeners(this);
                    }
                }
            }
        }
        bool completed;

        public virtual string GetText()
        {
            string result = LocalizationManager.Instance.GetTranslation(textKey);
            // When a replace code is set, every occurrence of it in the translated text is swapped
            // for the translated replacement.
            if(replaceCode != string.Empty)
            {
                string replaceByTranslated = string.Empty;
                switch (replaceByType)
                {
                    case ReplaceByType.KeyboardKey:
                        // For KeyboardKey, replaceBy names an input action and the player's
                        // current key binding for it is shown.
                        replaceByTranslated = UIManager.Instance.escMenu.optionsPanelInstance.rebindingMenu.GetRebindKeyName(replaceBy);
                        break;
                    case ReplaceByType.LocalizationKey:
                        replaceByTranslated = LocalizationManager.Instance.GetTranslation(replaceBy);
                        break;
                }
                result = result.Replace(replaceCode, replaceByTranslated);
            }
            return result;
        }
        public abstract void Enable();
        public abstract void Disable();
    }
}
