using UnityEngine;

namespace Jalmeria.Village
{
    /// <summary>
    /// A health and time change given to a villager for one day; its name is the localization key.
    /// </summary>
    public class VillagerModifier : MonoBehaviour
    {
        public Sprite icon;
        public int healthModifier;
        public int timeModifier;
    }
}
