/*
 * Serializable collection of per-scenario save data.
 */
using System;
using Jalmeria.Map;
using Jalmeria.Storm;
using UnityEngine;

namespace Jalmeria.Save
{
    [Serializable]
    public class CampaignSaveData
    {
        public ScenarioData[] scenarioDatas;
        
        /// <summary>
        /// Linear search by exact name that returns the first match, or null when none matches.
        /// </summary>
        public ScenarioData GetScenarioData(string scenarioName)
        {
            foreach(ScenarioData scenarioData in scenarioDatas)
            {
                if (scenarioData.scenarioName == scenarioName)
                {
                    return scenarioData;
                }
            }
            return null;
        }
    }
}
