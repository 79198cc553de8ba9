/*
 * Groups the instances of one item found in a stock together with the running total of their
 * quantities.
 */
using System.Collections.Generic;
using Jalmeria.Item;

namespace Jalmeria.Recipe
{
    public class AvailableItemInfo
    {
        public Item.Item item;

        public int quantity;

        public List<ItemInstance> instances;
    }
}
