/*
 * Holds the building groups and looks one up by name.
 */
using System;
using UnityEngine;

namespace Jalmeria.Building
{
    [System.Serializable]
    [DisallowMultipleComponent]
    public class BuildingList : MonoBehaviour
    {
        public BuildingGroup[] groups;

        /// <summary>
        /// Returns the first group whose name exactly equals the given string, or null when none
        /// matches.
        /// </summary>
        public BuildingGroup? GetBuildingGroup(string buildingGroupName)
        {
            foreach (BuildingGroup group in groups)
            {
                if (group.name.Equals(buildingGroupName))
                {
                    return group;
                }
            }
            return null;
        }
    }
}
