using UnityEngine;

namespace Jalmeria.Map
{
    /// <summary>
    /// Empty marker component.
    /// </summary>
    public class PlantSpecies : MonoBehaviour
    {
        //Groupment of plant prefabs subject to the same plant evolution mechanic
    }
}
