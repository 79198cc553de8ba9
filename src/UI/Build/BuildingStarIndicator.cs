/*
 * Shows a number and an over-maximum label. Setting CurrentValue stores the value and writes it as
 * text. Setting MaxValue only rewrites the translated label with %maxValue% replaced and stores
 * nothing, so it has no getter.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.Localization;

namespace Jalmeria.UI.Build
{
    public class BuildingStarIndicator : MonoBehaviour
    {
        public Text currentValueText;
        public Text overMaxValueText;

        private int amount;

        private void Awake()
        {

        }

        public int CurrentValue
        {
            set
            {
                this.currentValueText.text = (amount = value).ToString();
            }
            get
            {
                return this.amount;
            }
        }

        public int MaxValue
        {
            set
            {
                this.overMaxValueText.text = LocalizationManager.Instance.GetTranslation("OverMaxValue").Replace("%maxValue%", value.ToString());
            }
        }
    }
}
