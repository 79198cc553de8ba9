/*
 * Drives the map's wind. Its strength feeds two particle systems and an FMOD sound, and a sway
 * angle is derived from strength, direction and Time.time. The sound calls act on the instance
 * that SetWindSound creates. The static methods work on the level grid: CalculateBlockedWindMap
 * sweeps every cell, merges the wind blockers there into a height and spreads that height as a
 * shadow to neighbouring cells. IsStruckByWind then compares an entity's floors with that map to
 * tell whether wind reaches it.
 */
using System;
using System.Collections.Generic;
using ExposeProperty;
using FMOD.Studio;
using FMODUnity;
using Jalmeria.Map;
using Jalmeria.Map.Wind;
using UnityEngine;

namespace Jalmeria.Village.Manager
{
    public class WindManager : ExposableMonobehaviour
    {
        /// <summary>
        /// Seconds per unit of t in CalculateAngle.
        /// </summary>
        const float period = 25f;
        const float waveCorrection = 0.25f;
        //minAngle is the initial bending of trees caused by wind, should be positive
        const float minAngle = (Mathf.PI / 500f); //k
        const float baseAmplitude = 0.15f; //A0
        const float sizeCorrection = 1f;

        /// <summary>
        /// Sign applied to particle speeds and the sway angle; particle speeds read it only when
        /// Strength is set, so changing direction alone leaves them unchanged.
        /// </summary>
        public int direction;

        [SerializeField]
        [HideInInspector]
        private float strength;

        [ExposeProperty]
        public float Strength
        {
            get { return strength; }
            // Pushes the new value straight to both particle systems and the sound volume.
            set
            {
                strength = value;
                ParticleSystem.MainModule mainModule = windParticleSystem.main;
                // Speed runs from 500 at strength 0 to 1000 at strength 1, opposite to direction;
                // the leaf system below uses 750 as its scale. Alpha equals strength, so strength
                // 0 gives invisible particles.
                mainModule.startSpeed = (strength / 2f + 0.5f) * 1000f * -direction;
                mainModule.startColor = new Color(1f, 1f, 1f, strength);

                mainModule = leafParticleSystem.main;
                mainModule.startSpeed = (strength / 2f + 0.5f) * 750f * -direction;
                mainModule.startColor = new Color(225f / 255f, 227f / 255f, 113f / 255f, strength);

                windSoundInstance.setVolume(strength);
            }
        }
        EventInstance windSoundInstance;

        public ParticleSystem windParticleSystem;
        public ParticleSystem leafParticleSystem;

        /// <summary>
        /// Degrees, cached by CalculateAngle and returned by GetAngle.
        /// </summary>
        float angle;

        public void SetWindSound(string windSound)
        {
            windSoundInstance = RuntimeManager.CreateInstance(windSound);
        }

        private void CalculateAngle()
        {
            float amplitude = baseAmplitude * strength * sizeCorrection;

            float t = Time.time / period;
            // The cosine product varies slowly with t. Because t * period equals Time.time, the
            // sine term is sin(pi * Time.time) / 10, a small ripple with a two-second period.
            float W = Mathf.Cos(t * Mathf.PI)
                     * Mathf.Cos(t * 3f * Mathf.PI)
                     * Mathf.Cos(t * 5f * Mathf.PI)
                     * Mathf.Cos(t * 7f * Mathf.PI)
                     + (Mathf.Sin(t * period * Mathf.PI) 
                     * (1f/10f));

            // Converts radians to degrees. At strength 0 only minAngle remains, giving direction *
            // 0.36 degrees. At Time.time 0 with strength 1, W is 1 and the angle is about 11.1
            // degrees times direction.
            angle = direction * ((W + waveCorrection) * amplitude + minAngle) * 180f / Mathf.PI;
        }
        /// <summary>
        /// Returns the cached value; the angle is recalculated only when SetEnabledOnMap runs.
        /// </summary>
        public float GetAngle()
        {
            return angle;
        }

        /// <summary>
        /// Shows or hides both particle systems, starts or immediately stops the sound, then
        /// refreshes the cached angle.
        /// </summary>
        public void SetEnabledOnMap(bool enabled)
        {
            windParticleSystem.gameObject.SetActive(enabled);
            leafParticleSystem.gameObject.SetActive(enabled);
            if(enabled)
            {
                windSoundInstance.start();
            }
            else
            {
                windSoundInstance.stop(STOP_MODE.IMMEDIATE);
            }
            CalculateAngle();
        }

        /// <summary>
        /// Visits each cell once, by diagonals of increasing x + y and highest x first within each.
        /// For size 3 the order is (0,0), (1,0), (0,1), (2,0), (1,1), (0,2), (2,1), (1,2), (2,2).
        /// ApplyWindBlockersAt reads values written for earlier cells, so this order shapes the
        /// result.
        /// </summary>
        public static int[][] CalculateBlockedWindMap(LevelMap levelMap)
        {
            int[][] blockedWindHeightMap = Utility.InitArray(levelMap.size, levelMap.size, 0);

            for (int i = 0; i < levelMap.size; i++)
            {
                int y = 0;
                for (int x = i; x >= 0; x--)
                {
                    ApplyWindBlockersAt(x, y, levelMap, blockedWindHeightMap);
                    y++;
                }
            }
            // Starts at 1 because the diagonal x + y = size - 1 was already covered by the first
            // loop.
            for (int i = 1; i < levelMap.size; i++)
            {
                int x = levelMap.size - 1;
                for (int y = i; y < levelMap.size; y++)
                {
                    ApplyWindBlockersAt(x, y, levelMap, blockedWindHeightMap);
                    x--;
                }
            }
            return blockedWindHeightMap;
        }

        private static void ApplyWindBlockersAt(int x, int y, LevelMap levelMap, int[][] blockedWindHeightMap)
        {
            List<IWindBlocker> blockerList = levelMap.GetEntityComponentsAtPos<IWindBlocker>(x, y);
            bool[] combinedBlockedFloors = new bool[0];
            foreach (IWindBlocker windBlocker in blockerList)
            {
                MapEntity mapEntity = ((MonoBehaviour)windBlocker).GetComponent<MapEntity>();
                // Each blocker gets the cell offset from its own map position, so multi-cell
                // entities can report floors per cell.
                bool[] blockedFloors = windBlocker.GetBlockedFloors(x - mapEntity.positionOnMap.x, y - mapEntity.positionOnMap.y);
                if (blockedFloors.Length > combinedBlockedFloors.Length)
                {
                    // Grows to the longest floor array; the OR below marks a floor blocked if any
                    // blocker at this cell blocks it.
                    combinedBlockedFloors = Utility.ChangeArraySize(combinedBlockedFloors, blockedFloors.Length, false);
                }
                for (int k = 0; k < blockedFloors.Length; k++)
                {
                    combinedBlockedFloors[k] = (combinedBlockedFloors[k] || blockedFloors[k]);
                }
            }
            int blockedWindHeight = GetBlockedWindHeight(combinedBlockedFloors);
            if (blockedWindHeight > 0)
            {
                // A taller blocked height picks a later profile row; heights beyond the table
                // reuse its last row.
                int[] windBlock = MapUtility.WIND_BLOCK[Mathf.Min(MapUtility.WIND_BLOCK.Length - 1, blockedWindHeight - 1)];
                Vector2I position = new Vector2I(x, y);
                bool stop = false;
                // Westward shadow: each step raises a cell to at least the profile value and stops
                // at the map edge.
                for (int l = 0; l < windBlock.Length && !stop; l++)
                {
                    position += MapUtility.WEST;
                    if (levelMap.IsValidPosition(position))
                    {
                        blockedWindHeightMap[position.x][position.y] = Mathf.Max(blockedWindHeightMap[position.x][position.y], windBlock[l]);
                    }
                    else
                    {
                        stop = true;
                    }
                }
                // Looks east, up to twice the profile length, for a cell already at or above this
                // blocker's height.
                int eastRange = windBlock.Length * 2;
                stop = false;
                position = new Vector2I(x, y);
                int blockedDistance = 0;
                bool foundHigherBlock = false;
                for (int m = 0; m < eastRange && !stop; m++)
                {
                    position += MapUtility.EAST;
                    if (levelMap.IsValidPosition(position))
                    {
                        if (blockedWindHeightMap[position.x][position.y] >= blockedWindHeight)
                        {
                            foundHigherBlock = true;
                            // m is the number of cells strictly between this blocker and the
                            // higher one; m = 0 means the higher cell is adjacent and nothing gets
                            // filled.
                            blockedDistance = m;
                            stop = true;
                        }
                    }
                    else
                    {
                        stop = true;
                    }
                }
                if (foundHigherBlock)
                {
                    position = new Vector2I(x, y);
                    for (int n = 0; n < blockedDistance; n++)
                    {
                        position += MapUtility.EAST;
                        try
                        {
                            // Adds the shadow profile onto the existing value, capped at this
                            // blocker's own height; distances past the profile reuse its last value.
                            blockedWindHeightMap[position.x][position.y] = Mathf.Min(blockedWindHeight, blockedWindHeightMap[position.x][position.y] + windBlock[Mathf.Min(n, windBlock.Length - 1)]);
                        }
                        catch (System.IndexOutOfRangeException e)
                        {
                            // An out-of-range index is logged and the loop moves on to the next
                            // cell.
                            Debug.LogError("Catched exception in WindManager : " + e);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts floors blocked without a gap from the ground: [true, true, false, true] gives 2,
        /// an all-true array gives its length, an empty one gives 0.
        /// </summary>
        private static int GetBlockedWindHeight(bool[] windBlocked)
        {
            for (int i = 0; i < windBlocked.Length; i++)
            {
                if (!windBlocked[i])
                {
                    return i;
                }
            }
            return windBlocked.Length;
        }

        /// <summary>
        /// Checks each cell of the entity's footprint and returns true as soon as one has more
        /// floors than the blocked height there, for example 3 floors against a blocked height of
        /// 2.
        /// </summary>
        public static bool IsStruckByWind(IAffectedByWind affectedByWind, int[][] blockedWindHeight)
        {
            MapEntity mapEntity = ((MonoBehaviour)affectedByWind).GetComponent<MapEntity>();
            for (int i = 0; i < mapEntity.physicsModel.Width; i++)
            {
                for (int j = 0; j < mapEntity.physicsModel.Height; j++)
                {
                    if (blockedWindHeight[mapEntity.positionOnMap.x + i][mapEntity.positionOnMap.y + j] < affectedByWind.GetFloorCount(i, j))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
