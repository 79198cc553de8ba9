/*
 * Unity component that requires a Terrain and stores an ore item, an ore-less terrain prefab and a
 * FieldToSave remainingAmount.
 */
using UnityEngine;
using Jalmeria.Attribute;

namespace Jalmeria.Map
{
    [RequireComponent(typeof(Terrain))]
    public class OreVein : MonoBehaviour
    {
        public ItemOnMap oreItem;
        public Terrain withoutOreEquivalentPrefab;
        [FieldToSave]
        public int remainingAmount;
    } 
}
