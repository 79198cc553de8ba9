/*
 * Highlights and selects buildings and special-action entities under the pointer. Entering a cell
 * finds the first component of a listed type there, returns the old highlight to the default
 * material and marks the new one; leaving clears it. A click while something is highlighted hands
 * that component and its type to the selection tab and switches the tab selector to it if needed.
 */
using Jalmeria.Map;
using Jalmeria.Map.Renderer;
using Jalmeria.UI.Tab;
using Jalmeria.UI.Tab.Content;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalmeria.Village.Manager
{
    public class SelectionTool : MonoBehaviour
    {
        public TabSelector tabSelector;
        public TabItem selectionTabItem;
        public SelectionTabContent selectionTabContent;

        private object selectedEntity;
        private Type selectedEntityType;

        /// <summary>
        /// Order matters: a cell or entity with components of several listed types reports the
        /// earliest, so Building matches only when no entry before it is found.
        /// </summary>
        private static Type[] selectableTypes = new Type[]
        {
            typeof(SpecialActionEntity),
            typeof(Jalmeria.Building.Dwelling),
            typeof(Jalmeria.Building.Warehouse),
            typeof(Jalmeria.Building.Workshop),
            typeof(Jalmeria.Building.FishingBuilding),
            typeof(Jalmeria.Building.Mine),
            typeof(Jalmeria.Building.Quarry),
            typeof(Jalmeria.Building.Building)
        };

        public SelectionTool()
        {

        }

        public void MouseEnterCell(MapCell cell)
        {
            // The out argument writes straight into selectedEntityType, so type and highlight
            // change together.
            this.SetHoveredEntity(this.FindSelectableType(cell, out this.selectedEntityType));
        }

        public void MouseExitCell(MapCell cell)
        {
            this.SetHoveredEntity(null);
        }

        /// <summary>
        /// Acts only on the entity highlighted by the last MouseEnterCell; a click on an empty cell
        /// does nothing.
        /// </summary>
        public void MouseDownOnCell(MapCell cell, PointerEventData.InputButton button)
        {
            if (this.selectedEntity != null)
            {
                this.selectionTabContent.SetSelectedEntity(this.selectedEntity, this.selectedEntityType);
                if (this.tabSelector.SelectedTabItem != this.selectionTabItem)
                {
                    this.tabSelector.SelectedTabItem = this.selectionTabItem;
                }
            }
        }

        private object FindSelectableType(MapCell cell, out Type entityType)
        {
            for (int i = 0; i < SelectionTool.selectableTypes.Length; i++)
            {
                object comp = Village.Instance.levelMap.GetEntityComponentAtPos(SelectionTool.selectableTypes[i], cell.Position);
                if (comp != null)
                {
                    entityType = SelectionTool.selectableTypes[i];
                    return comp;
                }
            }
            entityType = null;
            return null;
        }

        /// <summary>
        /// Same lookup on one entity's own components, returning just the type, or null when none
        /// matches.
        /// </summary>
        public static Type FindSelectableType(MapEntity mapEntity)
        {
            for (int i = 0; i < SelectionTool.selectableTypes.Length; i++)
            {
                object comp = mapEntity.GetComponent(SelectionTool.selectableTypes[i]);
                if (comp != null)
                {
                    return SelectionTool.selectableTypes[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The previous highlight is reset only when it is a MonoBehaviour with a renderer; a null
        /// argument just clears the highlight.
        /// </summary>
        private void SetHoveredEntity(object entity)
        {
            if (this.selectedEntity != null && this.selectedEntity as MonoBehaviour != null && (this.selectedEntity as MonoBehaviour).GetComponent<MapEntityRenderer>() != null)
            {
                (this.selectedEntity as MonoBehaviour).GetComponent<MapEntityRenderer>().SetSpecialMaterial(GameConstants.Instance.defaultEntityMaterial, Village.Instance.levelMap);
            }
            this.selectedEntity = entity;
            if (this.selectedEntity != null)
            {
                (this.selectedEntity as MonoBehaviour).GetComponent<MapEntityRenderer>().SetSpecialMaterial(GameConstants.Instance.markedEntityMaterial, Village.Instance.levelMap);
            }
        }
    }
}
