/*
 * Shows one portrait entry per dead villager in the report, with the number of deaths on the
 * badge.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.EventReport;
using Jalmeria.Village;

namespace Jalmeria.UI.Alert
{
    public class DeadVillagersAlert: AbstractAlert
    {
        public GameObject villagerListContainer;

        public GameObject villagerInfoPrefab;

        public DeadVillagersReport report;

        public override void InitContent()
        {
            foreach (Villager villager in report.villagers)
            {
                // Each entry is created under the list container, with false keeping the prefab's
                // local layout rather than its world position.
                GameObject villagerInfoGameObject = Instantiate(villagerInfoPrefab, villagerListContainer.transform, false);
                villagerInfoGameObject.GetComponentInChildren<Image>().sprite = villager.portraitCircle;
            }
            SetQuantity(report.villagers.Count);
        }
    }
}
