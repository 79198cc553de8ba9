/*
 * Pairs a villager trait with the icon shown for it.
 */
using UnityEngine;

namespace Jalmeria.Village
{
    public class TraitData : MonoBehaviour
    {
        public Villager.Trait trait;
        public Sprite icon;
    }
}
