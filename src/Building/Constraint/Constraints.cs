/*
 * Components placed on building constraint objects. Most of them only carry settings, or nothing
 * at all, for placement code to read. WalkableNeighbourConstraint checks whether a map cell has a
 * neighbour that can be walked to. WaterDepthConstraint checks a cell's water depth and reshapes
 * the cell so its depth fits a range.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Jalmeria.Map;
using Jalmeria.Map.Renderer;
using Jalmeria.Village;

namespace Jalmeria.Building.Constraint
{
    //=================
    //AltitudeConstraint
    //=================

    public class AltitudeConstraint: MonoBehaviour
    {
        public int differenceWithRefAlt;
        public bool minimum;
        public bool maximum;
    }

    //=======================
    //=DiggableConstraint
    //=======================
    public class DiggableConstraint : MonoBehaviour {
        public bool firstCellToDig;

    }

    //=======================
    //=NoWaterConstraint
    //=======================
    public class NoWaterConstraint : MonoBehaviour {

    }

    //=================
    //OreVeinConstraint
    //=================
    public class OreVeinConstraint : MonoBehaviour
    {

    }

    //================================
    //= ReferenceAltitudeConstraint  =
    //================================
    public class ReferenceAltitudeConstraint : MonoBehaviour {

    }

    //=============================
    //= VertricalAlignmentConstraint=
    //=============================
    public class VertricalAlignmentConstraint : MonoBehaviour {
        public enum VerticalAlignment { Gound_Altitude, Water_Altitude, Reference_Altitude};
        public VerticalAlignment basedOn;
        public int delta;

    }

    //================================
    // WalkableNeighbourConstraint
    //================================
    public class WalkableNeighbourConstraint : MonoBehaviour
    {
        //utilise pour placement des batiments
        public bool HasWalkableNeighbour(LevelMap levelMap, Vector2I pos)
        {
            // Returns true at the first neighbour that CanWalk accepts. A position with no
            // neighbours gives false.
            List<Vector2I> neighbours = MapUtility.GetNeighbourPositions(levelMap, pos, false);
            foreach (Vector2I neighbourPos in neighbours)
            {
                if (CanWalk(pos, neighbourPos, levelMap))
                {
                    return true;
                }
            }
            return false;

        }
        private bool CanWalk(Vector2I pos, Vector2I neighbourPos, LevelMap levelMap)
        {
            // These heights are water depth plus cell altitude, so they compare surface levels
            // with the water included.
            int waterHeight = MapUtility.GetWaterHeight(pos, levelMap);
            int groundHeight = waterHeight + levelMap.GetCell(pos).Altitude;
            int waterHeightNeighbour = MapUtility.GetWaterHeight(neighbourPos, levelMap);
            int groundHeightNeighbour = waterHeightNeighbour + levelMap.GetCell(neighbourPos).Altitude;


            // A neighbour holding water can only be reached if a WalkableGround entity stands
            // there and is not marked for destruction.
            if (waterHeightNeighbour > 0) // si le voisin contient de l'eau
            {
                //verifie s'il possede une bordure (rive/terre)
                WalkableGround walkGround = levelMap.GetEntityComponentAtPos<WalkableGround>(neighbourPos);
                if (walkGround == null || walkGround.GetComponent<MapEntity>().MarkedForDestroy)
                {
                    return false;
                }
            }

            // When both cells hold water, their surface levels must be exactly equal.
            if (waterHeight > 0 && waterHeightNeighbour > 0)       // les deux contiennent de l'eau
            {
                //toutes les cases doivent avoir une altitude identique pour marcher dessus si elles sont toutes les deux remplies d'eau
                if (groundHeight != groundHeightNeighbour) { return false; }   

            }
            else
            {
                // Otherwise the surface levels may differ by at most maxAltitudeDiffToWalk.
                // Example: surfaces of 3 and 5 with a limit of 1 fail.
                if (Mathf.Abs(groundHeight - groundHeightNeighbour) > GameConstants.Instance.maxAltitudeDiffToWalk)
                {
                    return false;
                }
            }

            return true;
        }
    }

    //=================
    //WaterDepthConstraint
    //=================
    public class WaterDepthConstraint : MonoBehaviour
    {
        public int min_depth_before_adjusting;
        public int max_depth_before_adjusting;
        public int min_depth_after_adjusting;
        public int max_depth_after_adjusting;
        public bool requireRiver;
        public bool requireSea;

        public bool IsValid(int waterHeight, List<string> feedback)
        {
            // -1 switches off a bound. Validation checks the depth before adjustment; the depth
            // after adjustment is clamped by AdjustWaterDepth.
            if (min_depth_before_adjusting != -1 && waterHeight < min_depth_before_adjusting)
            {
                // A cell with no water at all gets the water-required key, and a cell that is too
                // shallow gets the deeper-water key.
                feedback.Add(waterHeight == 0 ? "WaterRequired" : "DeeperWaterRequired");
                return false;
            }
            if (max_depth_before_adjusting != -1 && waterHeight > max_depth_before_adjusting)
            {
                feedback.Add("ShallowerWaterRequired");
                return false;
            }
            return true;
        }

        public void AdjustWaterDepth(Vector2I pos, LevelMap levelMap)
        {
            // Expects a WaterRenderer at the position.
            WaterRenderer waterRenderer = levelMap.GetEntityComponentAtPos<WaterRenderer>(pos);
            int waterDepth = waterRenderer.height;

            // The depth is clamped into the after-adjustment range, and a bound set to -1 is
            // skipped.
            if (min_depth_after_adjusting != -1)
                waterDepth = Mathf.Max(min_depth_after_adjusting, waterDepth);

            if (max_depth_after_adjusting != -1)
                waterDepth = Mathf.Min(max_depth_after_adjusting, waterDepth);

            if (waterDepth != waterRenderer.height)
            {
                // The depth that is removed or added moves into the cell's altitude, so altitude
                // plus depth stays the same. Example: depth 5 with a maximum of 3 raises the
                // altitude by 2 and sets the depth to 3.
                levelMap.GetCell(pos).Altitude += (waterRenderer.height - waterDepth);
                waterRenderer.height = waterDepth;
                waterRenderer.UpdateRenderer(levelMap);
            }
        }
    }
}
