/*
 * A building element type holds one entity per orientation plus optional damaged and snowy
 * variants. GetEntity picks the entity to show from the orientation and the damage and snow flags.
 */
using UnityEngine;
using Jalmeria.Map;
using Jalmeria.Recipe;
using Jalmeria.Item.Material;

namespace Jalmeria.Building
{
    [DisallowMultipleComponent]
    public class BuildingElement : MonoBehaviour
    {
        public BuildingElementEntity[] entities;
        public ConstructiveProcess constructiveProcess;

        public float[] materialQuantities;
        public MaterialRequirement[] otherRequiredItems;
        public float requiredTime;

        public bool usedInSite;

        public BuildingElement damagedVersion;
        public BuildingElement snowyVersion;

        public int[] di = new int[4];

        public BuildingElementEntity GetEntity(int orientation, bool damaged, bool snowy)
        {
            BuildingElement variant = damaged ? damagedVersion : this;
            // When damaged is true the damaged version is used, and its snowy version is taken if
            // it has one. The index wraps on this element's entity count: with 2 entities,
            // orientation 3 picks index 1.
            return (snowy && variant.snowyVersion != null ? variant.snowyVersion : variant).entities[orientation % entities.Length];
        }
    }
}
