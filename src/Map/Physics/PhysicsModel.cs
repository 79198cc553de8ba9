/*
 * Describes an entity's physical footprint as a grid of cells. The grid is stored column by
 * column, so `i` picks the column and `j` the row. Each cell holds an array of `PhysicalSpace`.
 * `Width` and `Height` are read from the grid itself, and `Init` rebuilds the whole grid,
 * replacing any earlier contents.
 */
using mattmc3.dotmore.Collections.Generic;
using Jalmeria.Attribute;
using Jalmeria.Map.Animation;
using UnityEngine;

namespace Jalmeria.Map.Physics
{
    public class PhysicsModel : MonoBehaviour
    {
        public PhysicsModelCellColumn[] columns;
        public bool canBeOverridden;
        /// <summary>
        /// Starts with an empty column array so `Width` and `Height` return 0 instead of failing
        /// before `Init` is called.
        /// </summary>
        public PhysicsModel()
        {
            columns = new PhysicsModelCellColumn[0];
        }

        public int Width
        {
            get
            {
                return columns.Length;
            }
        }
        public int Height
        {
            get
            {
                // Height is taken from the first column only, so all columns are expected to hold
                // the same number of cells.
                return Width == 0 ? 0 : columns[0].cells.Length;
            }
        }

        /// <summary>
        /// Assigns the array by reference and returns the same array, which lets a caller chain the
        /// assignment.
        /// </summary>
        public PhysicalSpace[] SetSpacesAt(int i, int j, PhysicalSpace[] spaces)
        {
            return columns[i].cells[j].physicalSpaces = spaces;
        }
        public PhysicalSpace[] GetSpacesAt(int i, int j)
        {
            return GetCellAt(i, j).physicalSpaces;
        }
        public PhysicsModelCell GetCellAt(int i, int j)
        {
            return columns[i].cells[j];
        }

        /// <summary>
        /// Every new cell gets an empty `PhysicalSpace` array rather than null, so `GetSpacesAt`
        /// can be iterated directly on a fresh grid.
        /// </summary>
        public void Init(int width, int height)
        {
            columns = new PhysicsModelCellColumn[width]; //can't use the width and height properties
            for (int i = 0; i < width; i++)
            {
                columns[i] = new PhysicsModelCellColumn();
                columns[i].cells = new PhysicsModelCell[height];
                for (int j = 0; j < height; j++)
                {
                    columns[i].cells[j] = new PhysicsModelCell();
                    columns[i].cells[j].physicalSpaces = new PhysicalSpace[0];
                }
            }
        }
    }
}
