/*
 * Base for tips chosen by TipsManager: each subclass decides in ConditionsMet whether it applies,
 * and GetText returns the translation of textKey unless a subclass overrides it to fill
 * placeholders.
 */
using UnityEngine;

namespace Jalmeria.Tips
{
	public abstract class AbstractTip: MonoBehaviour
	{
        public int priority;
        /// <summary>
        /// Read by TipsManager, which stops offering a tip once its display count reaches this
        /// value.
        /// </summary>
        public int maxDisplayTimes;
        public string textKey;

        public abstract bool ConditionsMet();

        public virtual string GetText()
        {
            return GetBaseText();
        }

        protected string GetBaseText()
        {
            return Localization.LocalizationManager.Instance.GetTranslation(textKey);
        }
	}
}
