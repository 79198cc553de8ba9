/*
 * Ties a map entity to a Villager. The backing field is serialized but hidden, and is shown
 * instead through the exposed property.
 */
using ExposeProperty;
using Jalmeria.Village;
using UnityEngine;

namespace Jalmeria.Map
{
    [RequireComponent(typeof(MapEntity))]
    public class VillagerOnMap : ExposableMonobehaviour
    {
        [SerializeField][HideInInspector]
        private Villager villager;

        [ExposeProperty]
        public Villager Villager { get { return villager; } set { villager = value; } }

    }
}
