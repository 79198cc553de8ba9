/*
 * Map item whose entity is removed from the parent LevelMap once its quantity drops to zero or
 * below, unless the static flag turns this off.
 */
using Jalmeria.Item;
using UnityEngine;

namespace Jalmeria.Map {
    [RequireComponent(typeof(MapEntity))]
    public class ItemOnMap : ItemInstance {
        public static bool RemoveEntityOnQuantityZero = true;

        public override void ChangeQuantity(int amount) {
            base.ChangeQuantity(amount);
            if (Quantity <= 0 && RemoveEntityOnQuantityZero) {
                this.GetComponentInParent<LevelMap>().RemoveEntity(GetComponent<MapEntity>(), true);
            }
        }
    }
}
