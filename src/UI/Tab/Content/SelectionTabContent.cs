/*
 * Selection tab that shows the details panel matching the selected map entity. SetSelectedEntity
 * hides the previous panel. It picks buildingSiteDetails for a building still under construction;
 * otherwise it finds, by reflection, the public field named after the entity type. It then passes
 * the entity to that panel, refreshes it and shows it. UpdateContent only hides tooltips and
 * refreshes the panel already chosen.
 */
using Jalmeria;
using Jalmeria.Building;
using UnityEngine;
using System;
using Jalmeria.Localization;
using Utility = Jalmeria.Utility;

namespace Jalmeria.UI.Tab.Content
{
    public class SelectionTabContent : TabContent
    {
        public EntityDetails buildingSiteDetails;
        public EntityDetails dwellingDetails;
        public EntityDetails warehouseDetails;
        public EntityDetails workshopDetails;
        public FishingBuildingDetails fishingBuildingDetails;
        public MiningBuildingDetails mineDetails;
        public QuarryBuildingDetails quarryDetails;
        public OldBuildingDetails buildingDetails;
        public SpecialActionEntityDetails specialActionEntityDetails;
        public TabItem selectionTabItem;
        public TabSelector tabSelector;

        /// <summary>
        /// Null until the first SetSelectedEntity call, and UpdateContent dereferences it without a
        /// check.
        /// </summary>
        private EntityDetails selectedDetails;

        public override void UpdateContent()
        {
            Utility.HideToolTips(this.gameObject);
            selectedDetails.UpdateContent();
        }

        public void SetSelectedEntity(object entity, Type entityType)
        {
            if (selectedDetails != null)
            {
                selectedDetails.gameObject.SetActive(false);
            }
            Building.Building building;
            // The entity must be a MonoBehaviour. The assignment inside the condition keeps the
            // found Building for the construction check.
            if ((building = (entity as MonoBehaviour).GetComponent<Building.Building>()) != null)
            {
                if (building.IsBeingBuilt())
                {
                    selectedDetails = buildingSiteDetails;
                }
                else
                {
                    // The field name is the type name with a lower-case first letter plus
                    // "Details", so "Warehouse" becomes "warehouseDetails". With no such public
                    // field, GetField returns null and the GetValue call throws.
                    selectedDetails = typeof(SelectionTabContent).GetField(entityType.Name[0].ToString().ToLower() + entityType.Name.Substring(1) + "Details").GetValue(this) as EntityDetails;
                }
            }
            else
            {
                // Non-buildings use the same naming rule.
                selectedDetails = typeof(SelectionTabContent).GetField(entityType.Name[0].ToString().ToLower() + entityType.Name.Substring(1) + "Details").GetValue(this) as EntityDetails;
            }
            // The panel gets its data and content before it is activated.
            selectedDetails.SetSelectedEntity(entity);
            selectedDetails.UpdateContent();
            selectedDetails.gameObject.SetActive(true);
        }
    }

}
