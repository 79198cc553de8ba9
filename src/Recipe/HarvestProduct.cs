/*
 * Pairs an item-on-map template with the quantity that a harvest or recycle yields.
 */
using System;
using Jalmeria.Map;
using UnityEngine;

namespace Jalmeria.Recipe
{
    [Serializable]
    public class HarvestProduct
    {
        public int quantity;

        public ItemOnMap itemEntity;
    }
}
