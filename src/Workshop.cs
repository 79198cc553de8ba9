/*
 * Marks a building as a workshop and holds the item group it can make, with access to the matching
 * Workshop on the building's prefab.
 */
using Jalmeria.Item;
using Jalmeria.Map;
using Jalmeria.Recipe;
using UnityEngine;
using Jalmeria.Attribute;

namespace Jalmeria
{
    namespace Building
    {

        [DisallowMultipleComponent]
        [RequireComponent(typeof(Building))]
        public class Workshop : MonoBehaviour
        {
            /* Constructive assets */
            public ItemGroup itemGroup;   // Construction list of available items


            public Workshop WorkshopPrefab
            {
                get
                {
                    // Looked up through the Building's prefab on every access; null if that prefab
                    // has no Workshop.
                    return GetComponent<Building>().prefab.GetComponent<Workshop>();
                }
            }
        }
    }
}
