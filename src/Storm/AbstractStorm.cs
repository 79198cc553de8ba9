using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Jalmeria.Storm
{
    /// <summary>
    /// Base of the storms that strike the village at night.
    /// </summary>
    public abstract class AbstractStorm : MonoBehaviour
    {
        /// <summary>
        /// Expected number of floating crates the storm brings.
        /// </summary>
        public float cratesProbability;

        /// <summary>
        /// Plays the storm, fills both lists, then calls callback.
        /// </summary>
        public abstract void Execute(TweenCallback callback, List<Sprite> damagedBuildingIcons, List<Building.Building> destroyedBuildingPrefabs = null);

        public abstract string GetStormTypeLangKey();

        public abstract int GetStrength();
    }
}
