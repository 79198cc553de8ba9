/*
 * Data attached to a building that is a dwelling: a comfort value, the saved villagers and its map
 * UI.
 */
using UnityEngine;
using Jalmeria.UI.MapUI;
using Jalmeria.Attribute;
using Jalmeria.Village;

namespace Jalmeria.Building
{
    [RequireComponent(typeof(Building))]
    public class Dwelling : MonoBehaviour
    {
        public int comfort;
        [FieldToSave]
        public Villager[] villagers;
        public UIOnMap dwellingUIOnMap;
    }
}
