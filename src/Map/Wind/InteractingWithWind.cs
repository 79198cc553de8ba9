/*
 * Reports a fixed wind resistance and, for each footprint coordinate (x, y), an array of per-floor
 * blocked flags. The floor count is the length of that array.
 */
using Jalmeria.Building;
using UnityEngine;

namespace Jalmeria.Map.Wind
{
    public class InteractingWithWind : MonoBehaviour, IAffectedByWind , IWindBlocker
    {
        public int windResistance;
        public BoolArrayArray[] blockedFloors;

        public int GetResistance()
        {
            return windResistance;
        }

        public int GetFloorCount(int x, int y)
        {
            return blockedFloors[x][y].Length;
        }

        public bool[] GetBlockedFloors(int x, int y)
        {
            return blockedFloors[x][y].values;
        }
    }
}
