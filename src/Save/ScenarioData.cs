/*
 * Serializable record of a scenario's name and whether it has been cleared.
 */
using System;
using UnityEngine;

namespace Jalmeria.Save
{
    [Serializable]
    public class ScenarioData
    {
        public string scenarioName;
        public bool cleared;
    }
}
