/*
 * Unity component whose fields configure how `PlantUtil` spawns copies of `spawn` in a circle of
 * `radius` cells while `spawnPeriod` holds.
 */
using UnityEngine;

namespace Jalmeria.Map.Plant
{
    public class EntitySpawner : MonoBehaviour
    {
        public bool dontShowInPlantInfo; //for debug only
        public MapEntity spawn;
        public float radius;
        /// <summary>
        /// Expected spawns per suitable cell per turn; the fractional part of the total becomes a
        /// random chance of one extra spawn.
        /// </summary>
        public float amount;
        public YearPeriod spawnPeriod;
    }
}
