using Jalmeria.Attribute;
using Jalmeria.Map;
using Jalmeria.Recipe;
using Jalmeria.Village;
using UnityEngine;

namespace Jalmeria
{
    namespace Building
    {

        /// <summary>
        /// Farming building whose products come from the single ore vein under its
        /// OreVeinConstraint cell; it stops producing once that vein is exhausted.
        /// </summary>
        public class Mine : FarmingBuilding
        {
            private ItemOnMap[] minedItems = null;
            private OreVein oreVein = null;


            /********************************* Public methods *****************************************/


            /// <returns>Returns the items that are produced by the Mine</returns>
            public override ItemOnMap[] GetProducts()
            {
                if (minedItems == null)
                    InitMineItems();
                return minedItems;
            }


            /// <summary>
            /// Digs a single 1x1 ore vein in the terrain (removes one ore amount on the OreVein component). Change the ore vein if exhausted.
            /// </summary>
            /// <param name="sourcePosition">Corresponds to the building position on map</param>
            /// <returns>Returns the quantities of items to add to the Warehouse</returns>
            public override int[] GetIterationQuantities(out Vector2I sourcePosition)
            {
                sourcePosition = MapUtility.GetCenterPosition(GetComponent<MapEntity>());
                // Each iteration takes exactly one unit from the vein, matching the fixed quantity
                // of one returned below.
                --GetOreVein().remainingAmount;
                // Checked after the decrement, so the iteration that takes the last unit also
                // swaps the vein for its ore-free terrain.
                if (!IsActive())
                {
                    Village.Village.Instance.levelMap.ReplaceEntity(GetOreVein().GetComponent<MapEntity>(), Instantiate<Terrain>(GetOreVein().withoutOreEquivalentPrefab).GetComponent<MapEntity>());
                }
                return new int[1] { 1 };
            }


            public override bool IsActive()
            {
                // A missing vein counts as inactive rather than throwing.
                return GetOreVein() == null ? false : GetOreVein().remainingAmount > 0;
            }



            /********************************* Private methods *****************************************/


            /// <returns>Returns the ore vein which is beneath the mine building</returns>
            private OreVein GetOreVein()
            {
                // The vein is looked up once and cached; the constraint cell coords are relative
                // to the building origin.
                if (oreVein == null)
                {
                    Building building = GetComponent<Building>();
                    Vector2I oreVeinCoordsInBuilding = BuildingUtility.FindConstraintCoords<Constraint.OreVeinConstraint>(building);
                    oreVein = Village.Village.Instance.levelMap.GetEntityComponentAtPos<OreVein>(building.positionOnMap + oreVeinCoordsInBuilding);
                }

                return oreVein;
            }



            /// <summary>
            /// Initializes the mined items from the covering ore vein.
            /// </summary>
            public void Init()
            {
                InitMineItems();
            }

            /// <summary>
            /// Add the Ore of the covering OreVein such as Iron Ore, etc.
            /// </summary>
            private void InitMineItems()
            {
                // Always exactly one product, matching the single-element array returned by
                // GetIterationQuantities.
                minedItems = new ItemOnMap[1] {GetOreVein().oreItem};
            }
        }
    }
}
