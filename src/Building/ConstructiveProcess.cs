using UnityEngine;
using Jalmeria.Recipe;
using Jalmeria.Map;

namespace Jalmeria.Building
{
    /// <summary>
    /// A process is the set of the recipe for constructing a component.
    /// </summary>
    public class ConstructiveProcess : MonoBehaviour
    {
        public enum ConstructiveProcessType { Building, Machinery, Equipment }
        public ConstructiveProcessType type;

        //recipe
        public MaterialRequirement[] materialRequirements;
        //The generic component name e.g 'Axe', 'Housing'
        public string[] names;

        //Similar to the 'equipment.image', this may be the generic building sprite.
        public Sprite globalImage;
        public Sprite[] images;

        //Additional bonuses to attributes
        public AttributeCalculations[] attributeCalculations;

        //The resistance of a building is used to calculate how well it resists against winds.
        public int windResistance;

        public string noImageDescriptionKey;

        //Rubble types
        public MapEntity[] rubbles2x2;
        public MapEntity[] rubbles1x1;

        //Sounds / Audio
        [FMODUnity.EventRef]
        public string buildingPlacedSound;
        [FMODUnity.EventRef]
        public string workOnBuildingSound;
        [FMODUnity.EventRef]
        public string buildingDamagedSound;
        [FMODUnity.EventRef]
        public string buildingDestroyedSound;
        [FMODUnity.EventRef]
        public string buildingRecycledSound;
    }
}
