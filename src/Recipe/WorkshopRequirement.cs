/*
 * Serializable holder for a single Workshop prefab reference, editable in Unity inspectors.
 */
using System;
using Jalmeria.Building;
using UnityEngine;

namespace Jalmeria.Recipe
{
    [Serializable]
    public class WorkshopRequirement
    {
        public Workshop workshopPrefab;
    }
}
