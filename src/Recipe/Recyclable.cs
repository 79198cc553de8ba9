/*
 * Recyclable component that stores what recycling a map object takes and yields. It holds the
 * skill, time, tool uses, products, the entity left behind, a sound, a surprise-content flag and a
 * recycled flag, and exposes each through the IRecyclable methods so callers can work through the
 * interface. The flag setter and the getters just write and read these fields.
 */
using FMODUnity;
using Jalmeria.Map;
using UnityEngine;

namespace Jalmeria.Recipe
{
    public class Recyclable : MonoBehaviour, IRecyclable
    {
        public SkillRequirement skillRequirement;

        public int time;

        public MapEntity entityAfterRecycling;

        public HarvestProduct[] products;

        public int requiredToolUses = 1;
    
        public bool surpriseContent;

        [HideInInspector]
        public bool recycled;
        
        [EventRef]
        public string recycledSound;

        public SkillRequirement GetRecycleSkillRequirement()
        {
            return this.skillRequirement;
        }

        public int GetRecycleTime()
        {
            return this.time;
        }

        public MapEntity GetEntityAfterRecycling()
        {
            return this.entityAfterRecycling;
        }

        /// <summary>
        /// Virtual, so a subclass can supply its products in place of the inspector array.
        /// </summary>
        public virtual HarvestProduct[] GetRecycleProducts()
        {
            return this.products;
        }

        public void SetRecycled(bool recycled)
        {
            this.recycled = recycled;
        }

        public bool IsRecycled()
        {
            return this.recycled;
        }

        public string GetRecycledSound()
        {
            return this.recycledSound;
        }

        public int GetRecycleRequiredToolUses()
        {
            return this.requiredToolUses;
        }

        public string GetName()
        {
            return base.gameObject.name;
        }

        public virtual bool HasSurpriseContent()
        {
            return this.surpriseContent;
        }

        /// <summary>
        /// Does nothing in this class; only an override gives it an effect.
        /// </summary>
        public virtual void GenerateSurpriseContent()
        {
        }
    }
}
