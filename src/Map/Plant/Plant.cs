/*
 * Unity component holding a plant's settings. Its presence matters to `PlantUtil.CanAddEntity`,
 * which tests water at a plant's center cell rather than at its origin.
 */
using Jalmeria.Attribute;
using UnityEngine;

namespace Jalmeria.Map.Plant
{
    public class Plant : MonoBehaviour
    {
        public float requiredFertility;
        public bool bigTree;
        public PlantSpecies species;
        public bool alive;
        public MonoBehaviour evolutionComponent;
    }
}
