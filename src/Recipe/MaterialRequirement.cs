/*
 * Describes a needed quantity of either one specific item or any item of a material category, as
 * chosen by referenceItem.
 */
using System;
using Jalmeria.Item;
using Jalmeria.Item.Material;
using UnityEngine;

namespace Jalmeria.Recipe
{
    [Serializable]
    public struct MaterialRequirement
    {
        public float quantity;

        public bool referenceItem;

        public Item.Item item;

        public MaterialCategory category;

        /// <summary>
        /// Two requirements are similar when both name the same item or both name the same
        /// category; quantity is ignored.
        /// </summary>
        public bool IsSimilarTo(MaterialRequirement matReq)
        {
            return this.referenceItem == matReq.referenceItem && ((!this.referenceItem) ? this.category == matReq.category : this.item == matReq.item);
        }
    }
}
