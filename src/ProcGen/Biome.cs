/*
 * Biome settings for procedural generation: soil layers plus weighted lists of ground covers and
 * main elements. Entries are picked either by one random roll against each probability in order,
 * or turned into integer thresholds by scaling each probability by a cell count.
 */
using UnityEngine;

namespace Jalmeria.ProcGen {
    public class Biome : MonoBehaviour
    {
        [System.Serializable]
        public class MapEntitySpawnData
        {
            public Map.MapEntity mapEntity;
            public float probability;
        }

        public Map.SoilLayer[] soilLayers;
        public MapEntitySpawnData[] groundCovers;
        public MapEntitySpawnData[] mainElement;


        public Map.MapEntity GetGroundCover()
        {
            return PickMapEntity(groundCovers);
        }

        public Map.MapEntity GetMainElement()
        {
            return PickMapEntity(mainElement);
        }

        /// <summary>
        /// One roll in 0 to 1 is compared with each probability in order, so the values act as
        /// ascending cumulative bounds: with 0.3 and 0.7 a roll of 0.5 skips the first and picks
        /// the second, and a roll of 0.8 returns null.
        /// </summary>
        public static Map.MapEntity PickMapEntity(MapEntitySpawnData[] mapEntities)
        {
            float rndFloat = Random.Range(0f, 1f);

            for (int i = 0; i < mapEntities.Length; i++)
            {
                // The first entry whose bound exceeds the roll wins, so later entries can only win
                // with larger probabilities; an empty array always gives null.
                if (rndFloat < mapEntities[i].probability)
                {
                    return mapEntities[i].mapEntity;
                }
            }
            return null;
        }

        /// <summary>
        /// Scales each probability to a count of cells and truncates, e.g. 0.25 and 0.75 over 20
        /// cells give 5 and 15, while 0.3 over 5 cells gives 1.
        /// </summary>
        public static int[] GetIntThresholds(MapEntitySpawnData[] datas, int cellQty)
        {
            int[] result = new int[datas.Length];
            for (int i = 0; i < datas.Length; i++)
            {
                result[i] = (int)(datas[i].probability * cellQty);
            }
            return result;
        }

        public int[] GetGroundCoverIntThresholds(int cellQty)
        {
            return GetIntThresholds(groundCovers, cellQty);
        }

        public int[] GetMainElementThresholds(int cellQty)
        {
            return GetIntThresholds(mainElement, cellQty);
        }
    }
}
