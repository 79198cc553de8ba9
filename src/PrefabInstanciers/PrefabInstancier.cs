/*
 * On Awake, spawns the assigned prefab as a child, keeping its local position, rotation and scale
 * relative to this object.
 */
using UnityEngine;

namespace Jalmeria.PrefabInstanciers {
    public class PrefabInstancier : MonoBehaviour
    {
        public GameObject prefab;

        void Awake()
        {
            Instantiate(prefab, transform, false);
        }
    }
}
