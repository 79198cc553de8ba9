/*
 * Pairs an available item group with the number of units to consume from it.
 */
using UnityEngine;

namespace Jalmeria.Recipe
{
    public class ConsumeItemInfo
    {
        public AvailableItemInfo availableItemInfo;

        public int quantityToConsume;
    }
}
