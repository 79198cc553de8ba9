/*
 * Singleton layer that ToolTipDisplayer moves shown tooltips into; the instance that ran Awake
 * last becomes Instance. Each frame it checks the rebindable CleanTooltips key and, when that is
 * pressed, deactivates every child.
 */
using Jalmeria.Item.Tool;
using Jalmeria.UI.VillagerUI;
using Jalmeria.Village;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Jalmeria.UI
{
    public class ToolTipLayer : MonoBehaviour
    {
        private static ToolTipLayer instance;
        public static ToolTipLayer Instance
        {
            get { return instance; }
        }

        void Awake()
        {
            instance = this;
        }

        void Update()
        {
            if (RebindableInput.GetKeyDown("CleanTooltips"))
            {
                ClearLayer();
            }
        }

        public void ClearLayer()
        {
            // Children are only deactivated, not destroyed or reparented.
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
}
