/*
 * Shows one icon frame per destroyed building recorded in the report, with the total on the badge.
 */
using UnityEngine;
using Jalmeria.EventReport;

namespace Jalmeria.UI.Alert
{
	public class DestroyedBuildingsAlert: AbstractAlert
	{
        public GameObject iconsContainer;

        public ItemTypeFrame itemTypeFramePrefab;

        public DestroyedBuildingsReport report;

        public override void InitContent()
        {
            foreach (Sprite sprite in report.destroyedBuildingIcons)
            {
                ItemTypeFrame itemTypeFrame = Instantiate(itemTypeFramePrefab, iconsContainer.transform, false);
                // Sets only the icon sprite; the frame holds no other building data.
                itemTypeFrame.itemIcon.sprite = sprite;
            }
            SetQuantity(report.destroyedBuildingIcons.Count);
        }
    }
}
