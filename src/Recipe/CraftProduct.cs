/*
 * Names an item and the quantity of it that a craft recipe yields.
 */
using System;
using Jalmeria.Item;
using Jalmeria.Village;
using UnityEngine;

namespace Jalmeria.Recipe
{
    [Serializable]
    public class CraftProduct
    {
        public int quantity;

        public Item.Item item;
    }
}
