using UnityEngine;

namespace Jalmeria.Map.Plant
{
    /// <summary>
    /// Marks a map entity as an animal; harvesting one is recorded by the village.
    /// </summary>
    public class Animal : MonoBehaviour
    {
    }
}
