/*
 * Holds the player's settings for a new survival game and applies them in two stages. Before map
 * generation, it sets the emerged-cell share from the island size and draws each biome or resource
 * proportion from proportionDatas according to resourceDistribution. After generation, it writes
 * the storm-delay bounds into the level data.
 */
using static Jalmeria.Climate;
using Jalmeria.ProcGen;
using Jalmeria.Save;
using Jalmeria.Village;
using UnityEngine;

namespace Jalmeria
{
    public class NewSurvivalGameParameters : MonoBehaviour
    {
        #region Structs

        /// <summary>
        /// The values are percentages; for example, Medium = 20 becomes an emergedCellsProportion
        /// of 0.2.
        /// </summary>
        public enum IslandSize {
            Small = 15,
            Medium = 20,
            Large = 25
        };

        public enum StormFrequency
        {
            /// <summary>
            /// The values are minimum storm delays: Normal gives a window of 8..12 and Frequent
            /// 3..7, while None writes -1..3.
            /// </summary>
            None = -1,
            Normal = 8,
            Frequent = 3
        };

        public enum ResourceDistribution {
            Optimal,
            Fair,
            Random,
            Custom
        };

        /// <summary>
        /// Added to the minimum delay to give the maximum delay.
        /// </summary>
        const int stormFrequencyAmplitude = 4;

        #endregion

        #region Variables

        public ProportionDatas proportionDatas;
        public StormFrequency stormFrequency;
        public Season startSeason;
        public IslandSize islandSize;
        public ResourceDistribution resourceDistribution;

        #endregion

        #region Functions 

        public void PreMapGenApply(MapGenerator mapGenerator)
        {
            // The cast comes before the division by 100f, so this is float division.
            mapGenerator.emergedCellsProportion = (int)islandSize / 100f;
            mapGenerator.lowBiomesProportion = proportionDatas.lowBiomes.Random(resourceDistribution);
            mapGenerator.swampProportion= proportionDatas.swamp.Random(resourceDistribution);
            mapGenerator.clayProportion = proportionDatas.clay.Random(resourceDistribution);
            mapGenerator.vegetalProportion = proportionDatas.vegetal.Random(resourceDistribution);
            mapGenerator.grasslandProportion = proportionDatas.grassland.Random(resourceDistribution);
            mapGenerator.forestBorderProportion = proportionDatas.forestBorder.Random(resourceDistribution);
        }

        public void PostMapGenApply(LevelData levelData)
        {
            levelData.generatedStormsData.minStormDelay = (int)stormFrequency;
            levelData.generatedStormsData.maxStormDelay = levelData.generatedStormsData.minStormDelay + stormFrequencyAmplitude;
        }
        #endregion
    }
}
