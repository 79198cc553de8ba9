/*
 * Builds a procedural island on levelMap from a text or numeric seed, as a coroutine that yields
 * between stages and reports loading progress. Generate seeds UnityEngine.Random, turns masked
 * fractal noise into a height map, and picks a sea level by binary search so that a set share of
 * cells emerges. It retries with new seeds, up to MAX_TRIES attempts, until a long enough river
 * path is found. The accepted heights are then written to cells: underwater cells get water and
 * depth biomes, land is split by chained noise thresholds into beach, swamp, clay, vegetal and
 * rock biomes, every cell gets a rock-layer terrain, and rivers are carved before renderers are
 * refreshed. All randomness comes from the one shared Random state, so the order of calls fixes
 * what a seed produces.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalmeria.Map;
using Jalmeria.Map.Renderer;
using Jalmeria.Save;
using UnityEngine;
using Jalmeria.UI;
using Random = UnityEngine.Random;

namespace Jalmeria.ProcGen
{
    /// <summary>
    /// Unity component that holds the generation settings shown in the Inspector and drives one map
    /// build through the Generate coroutine; the private threshold and limit fields are filled
    /// during a build and read by its later stages.
    /// </summary>
    public class MapGenerator : MonoBehaviour
    {
        /// <summary>
        /// Caps how many instances of one prefab AddEntityAtPos may place during a build; once a
        /// prefab is listed, a maxAmount of 0 blocks it entirely.
        /// </summary>
        [System.Serializable]
        public class QuantityLimitedEntityData
        {
            public MapEntity mapEntityPrefab = null;
            public int maxAmount = 0;
            /// <summary>
            /// Count of instances placed so far in the current attempt; reset to 0 each time
            /// BuildQuantityLimitedEntitiesDataDictionary runs.
            /// </summary>
            [HideInInspector]
            public int currentAmount = 0;
        }

        // Constants
        public enum DistanceCalculationType { Real, Manhattan, Other }
        public const int SEA_LEVEL = 0;
        /// <summary>
        /// Caps the number of generation attempts in Generate; the river code also reuses this
        /// value, 10, as the river water depth and as the amount a riverbed is sunk below the water
        /// surface.
        /// </summary>
        private const int MAX_TRIES = 10;

        // Variables
        [Header("Original Settings")]
        public LevelMap levelMap;
        /// <summary>
        /// Noise for the raw height map; Initialize redraws its offsets from the seed on every
        /// attempt.
        /// </summary>
        public NoiseParameters altitudeNoise;
        /// <summary>
        /// Added to the altitude noise before masking; Initialize overwrites it with (1 -
        /// archipelagoFactor) * 0.1, so any Inspector value is replaced.
        /// </summary>
        public float overallDelta;
        public NoiseParameters terrainNoise;
        public NoiseParameters oreNoise;
        public NoiseParameters vegetalNoise;
        public NoiseParameters clayNoise;
        public NoiseParameters grasslandNoise;
        /// <summary>
        /// Metric used by MaskPower and CalculateMaxDistToCenter; Other means the larger of the two
        /// axis distances.
        /// </summary>
        public DistanceCalculationType distanceCalculationType = DistanceCalculationType.Manhattan;
        public float maskPower = 1;
        public float sinMaskProportion = 0.5f;
        /// <summary>
        /// Distance from the map centre within which the height mask is 0; Initialize replaces it
        /// using the map size and the archipelago factor.
        /// </summary>
        public float maskMinDist = 5;
        /// <summary>
        /// Target share of cells at or above the sea level found by GetIdealWaterLevel; for
        /// example, 0.4 gives about 40% land.
        /// </summary>
        public float emergedCellsProportion;
        /// <summary>
        /// Share of emerged cells meant to count as low ground (beach, swamp, clay) rather than
        /// vegetal or rock ground.
        /// </summary>
        public float lowBiomesProportion;
        public float swampProportion;
        public float clayProportion;
        public float vegetalProportion;
        public float grasslandProportion;
        public float forestBorderProportion;
        public float shaleProportion;
        public float oreProportion;
        public float cassiteriteProportion;
        public float malachiteProportion;
        /// <summary>
        /// Largest drop allowed from the higher of a land cell's neighbours at i+1 and j+1 down to
        /// the cell itself; see ApplyHeightMapAndAddTerrain.
        /// </summary>
        public int southToNorthMaxNegativeAltDiff = 5;
        /// <summary>
        /// Upper end of the raw altitude range: a normalised height of 1 maps to this value before
        /// the sea level is subtracted.
        /// </summary>
        public int altitudeAmplitude = 400;
        public MapEntity graniteTerrainPrefab; //--> General terrain
        public MapEntity shaleTerrainPrefab; //--> General terrain
        public MapEntity cassiteriteTerrainPrefab; //--> Ore exclusive terrain
        public MapEntity malachiteTerrainPrefab; //--> Ore exclusive terrain
        public MapEntity magnetiteTerrainPrefab; //--> Ore exclusive terrain
        public MapEntity waterPrefab;
        public GameObject neWaterfallPrefab;
        public GameObject nwWaterfallPrefab;
        /// <summary>
        /// Value in 0..1 read by Initialize; -1 means a new value is drawn from the seeded Random
        /// on each attempt.
        /// </summary>
        public float archipelagoFactor = -1;
        /// <summary>
        /// Depth bands for GetUnderwaterBiome, compared against altitudes already shifted so that
        /// the sea level is 0; each bound is exclusive.
        /// </summary>
        public int deepWaterMaxAltitude = -59;
        public int mediumWaterMaxAltitude = -26;
        public int shallowWaterMaxAltitude = -12;
        /// <summary>
        /// Height by which the river code treats dry neighbours as lower than they are, so river
        /// water keeps this margin below its banks.
        /// </summary>
        public int riverBankMinHeight = 5;
        public int plantPropagationTurnCount = 1;
        public Biome deepWaterBiome;
        public Biome mediumWaterBiome;
        public Biome extremelyShallowWaterBiome;
        public Biome shallowWaterBiome;
        public Biome beachBiome;
        public Biome beachTransitionBiome;
        public Biome swampBiome;
        public Biome grasslandBiome;
        public Biome forestBiome;
        public Biome forestBorderBiome;
        public Biome graniteRockBiome; //--> General terrain
        public Biome shaleRockBiome; //--> General terrain
        public Biome malachiteBiome; //--> Ore exclusive terrain
        public Biome magnetiteBiome; //--> Ore exclusive terrain
        public Biome cassiteriteBiome; //--> Ore exclusive terrain
        public Biome riverBiome;
        /// <summary>
        /// Per-prefab caps, copied into quantityLimitedEntitiesDataDictionary; each prefab may
        /// appear only once, because that dictionary is filled with Add.
        /// </summary>
        public QuantityLimitedEntityData[] quantityLimitedEntitiesData;
        public Biome clayBiome;
        /// <summary>
        /// A river path shorter than riverPathMinLength makes Generate retry with a new seed; once
        /// a branch reaches riverPathIdealLength, the path search prefers the shorter branch.
        /// </summary>
        public int riverPathMinLength = 10;
        public int riverPathIdealLength = 20;

        // Debug
        public bool generateRivers = true;
        public bool generateTerrain = true;
        public bool generateBiomes = true;
        /// <summary>
        /// Multiplies the smooth factor of every noise layer in the noise wrapper; lower values
        /// sample the Perlin field more slowly and give broader features.
        /// </summary>
        public float globalSmoothFactor = 1f;

        // Internals
        public string seed;
        /// <summary>
        /// Name of the stage Generate is in; it is updated before each yield.
        /// </summary>
        public string state;
        /// <summary>
        /// Distance at which the linear height mask reaches 1; set in Initialize from
        /// CalculateMaxDistToCenter.
        /// </summary>
        private float maxDistToCenter;
        /// <summary>
        /// Built from quantityLimitedEntitiesData on every attempt and looked up with the prefab
        /// that is passed to AddEntityAtPos.
        /// </summary>
        private Dictionary<MapEntity, QuantityLimitedEntityData> quantityLimitedEntitiesDataDictionary;
        /// <summary>
        /// Noise cut points found by SetOverwaterBiomes and reused by GetRockLayer, so the rock
        /// layer of every cell follows the same splits chosen for the land biomes.
        /// </summary>
        private float shaleThreshold;
        private float oreThreshold;
        private float cassiteriteThreshold;
        private float malachiteThreshold;
        /// <summary>
        /// Number of cells walked in one direction before FindBestRiverPath branches again.
        /// </summary>
        private const int RIVER_SECTION_LENGTH = 4;

        /* Random functions */
        private float GetRandomDelta()
        {
            // Offset for a noise layer, drawn from the seeded Random, so the offsets depend on the
            // seed and on the order of the draws in Initialize.
            return Random.Range(0f, 999999f);
        }

        /// <summary>
        /// Turns a seed string into the non-negative 64-bit form produced by IntSeedToLongSeed,
        /// going through the 32-bit seed that Initialize uses.
        /// </summary>
        public static long GetLongSeed(string seed)
        {
            return IntSeedToLongSeed(GetIntSeed(seed));
        }

        /// <summary>
        /// Text that long.TryParse accepts, sign included, is folded to 32 bits by
        /// LongSeedToIntSeed; any other text is hashed character by character, so "ab" gives 97 *
        /// 31 + 98 = 3105.
        /// </summary>
        public static int GetIntSeed(string seed)
        {
            int intSeed;
            long longSeed;

            if (long.TryParse(seed, out longSeed))
            {
                intSeed = LongSeedToIntSeed(longSeed);
            }
            else
            {
                // string.GetHashCode differs from one run to the next, so the text is hashed here.
                intSeed = 0;
                // unchecked lets the product wrap past the int range instead of throwing in a
                // checked build.
                foreach (char c in seed)
                    intSeed = unchecked(intSeed * 31 + c);
            }

            return intSeed;
        }

        /* Initialization functions */
        private void BuildQuantityLimitedEntitiesDataDictionary()
        {
            // Rebuilt on every attempt so counts from a rejected attempt do not carry over; Add
            // throws on a null or repeated prefab, so each entry must name a distinct prefab.
            quantityLimitedEntitiesDataDictionary = new Dictionary<MapEntity, QuantityLimitedEntityData>();

            foreach (QuantityLimitedEntityData quantityLimitedEntityData in quantityLimitedEntitiesData)
            {
                quantityLimitedEntitiesDataDictionary.Add(quantityLimitedEntityData.mapEntityPrefab, quantityLimitedEntityData);
                quantityLimitedEntitiesDataDictionary[quantityLimitedEntityData.mapEntityPrefab].currentAmount = 0;
            }
        }

        /* Generation functions */
        public IEnumerator Generate()
        {
            // Each yield return null gives up one frame after the stage name and loading bar are
            // updated. The loop below keeps only the last attempt's height map, highest point and
            // river path; cell altitudes are rewritten on every attempt, while biomes, water and
            // terrain are added once, after the loop.
            List <Vector2I> underwaterPositions = new List<Vector2I> ();
            List<Vector2I> overwaterPositions = new List<Vector2I> ();  // Above sea level

            state = "Removing previous map";
            // Progress is reported only when a LoadingManager instance exists; the values run from
            // 0.71 to 0.88 across the stages.
            if (LoadingManager.Instance != null)
                LoadingManager.Instance.loadingScreen.SetProgress(0.71f);
            yield return null;
            // Clears only entities that are neither terrain nor water; existing terrain and water
            // are changed in place later by SetTerrain and SetWaterHeight.
            RemovePreviousMap();
            int tries = 0;
            int[][] heightMap;
            int highestAltitude;
            List<Vector2I> riverPath;
            // Each attempt regenerates the heights and a river path; the loop repeats only while
            // rivers are enabled, fewer than MAX_TRIES attempts have run and the path is shorter
            // than riverPathMinLength.
            do
            {
                underwaterPositions.Clear();
                overwaterPositions.Clear();
                // Retries replace the seed with one drawn from the current Random state, so the
                // seed field ends up holding the seed of the accepted map.
                if (tries > 0)
                    seed = GetRandomSeed();
                state = "Initializing";
                if (LoadingManager.Instance != null)
                    LoadingManager.Instance.loadingScreen.SetProgress(0.72f);
                yield return null;
                // Must run before any noise sampling, because it reseeds Random and sets the mask
                // values and noise offsets that GenerateHeightMap reads.
                Initialize();
                state = "Generating height map";
                if (LoadingManager.Instance != null)
                    LoadingManager.Instance.loadingScreen.SetProgress(0.73f);
                yield return null;
                heightMap = GenerateHeightMap();

                // This raw altitude is the first one at which the share of cells at or above it
                // drops below emergedCellsProportion; it becomes altitude 0 once the heights are
                // shifted.
                int seaLevel = GetIdealWaterLevel(heightMap);
                
                Vector2I highestPosition;
                // Writes shifted altitudes to the cells and fills both lists; highestPosition, the
                // top of the raw map, is where the river search starts.
                ApplyHeightMapAndAddTerrain(heightMap, out highestAltitude, out highestPosition, underwaterPositions, overwaterPositions, seaLevel);
                
                
                // The path is searched before any biome or terrain exists, using the cell
                // altitudes just written.
                riverPath = FindBestRiverPath(highestPosition, heightMap, 0, riverPathIdealLength);
                
                tries += 1;
            }
            while (generateRivers && tries < MAX_TRIES && riverPath.Count < riverPathMinLength);
            state = "Adding sea water";
            if (LoadingManager.Instance != null)
                LoadingManager.Instance.loadingScreen.SetProgress(0.75f);
            yield return null;
            // Underwater cells get their water and depth biomes before the land steps, so the
            // river step below already finds sea water when it reads water altitudes.
            SetUnderwaterBiomes(heightMap, underwaterPositions);

            state = "Creating land";
            if (LoadingManager.Instance != null)
                LoadingManager.Instance.loadingScreen.SetProgress(0.80f);
            yield return null;
            // Also places a rock-layer terrain on every cell of the map, water cells included.
            SetOverwaterBiomes(heightMap, highestAltitude, overwaterPositions);

            state = "Generating rivers";
            if (LoadingManager.Instance != null)
                LoadingManager.Instance.loadingScreen.SetProgress(0.88f);
            yield return null;
            // The river is carved last; it overwrites biomes, altitudes and water on its cells and
            // removes their non-terrain entities.
            if (generateRivers)
            {
                CreateRiver(riverPath);
            }

            // Renderers are refreshed once, after all changes; UpdateWaterRenderers also switches
            // on the coast waves that SetWaterHeight leaves off when it creates water.
            UpdateAllTerrainRenderers();
            UpdateWaterRenderers();
            yield return null;

            levelMap.UpdateSeaBlocks();
            yield return null;
        }

        /// <summary>
        /// Clears what an earlier build left behind, except terrain and water entities, which later
        /// steps change in place rather than recreate.
        /// </summary>
        private void RemovePreviousMap()
        {
            foreach (MapEntity entity in levelMap.GetEntities())
            {
                if (entity.GetComponent<Jalmeria.Map.Terrain>() == null && entity.GetComponent<Jalmeria.Map.Renderer.WaterRenderer>() == null)
                {
                    levelMap.RemoveEntity(entity, true);
                }
            }
        }

        /// <summary>
        /// Prepares one attempt: it reseeds Random from the seed, resets the placement caps, then
        /// derives the mask radius and the noise offsets. The Random draws here come in a fixed
        /// order, which keeps a given seed producing the same values.
        /// </summary>
        private void Initialize()
        {
            // A numeric seed is folded into 32 bits. Any other string is hashed by GetIntSeed, the
            // same way in every run.
            Random.InitState(GetIntSeed(seed));

            BuildQuantityLimitedEntitiesDataDictionary();

            // The local copy keeps the field at -1, so a random factor is drawn again on every
            // attempt.
            float archipelagoFactor = (this.archipelagoFactor == -1) ? Random.Range(0f, 1f) : this.archipelagoFactor;
            // Worked numbers for a map size that gives a base of 10: a factor of 0.5 gives
            // maskMinDist 10 + 5 = 15 and overallDelta 0.05, while a factor of 1 gives 20 and 0.
            int baseMaskMinDist = (int)(levelMap.size / 6.4f);
            maskMinDist = baseMaskMinDist + Mathf.RoundToInt(archipelagoFactor * baseMaskMinDist);
            overallDelta = (1f - archipelagoFactor) * 0.1f;
            maxDistToCenter = CalculateMaxDistToCenter();

            // Only the altitude, terrain and grassland noise get new offsets here; the ore,
            // vegetal and clay noise keep the offsets they already hold.
            altitudeNoise.SetDelta(GetRandomDelta(), GetRandomDelta());
            terrainNoise.SetDelta(GetRandomDelta(), GetRandomDelta());
            grasslandNoise.SetDelta(GetRandomDelta(), GetRandomDelta());
        }

        private int[][] GenerateHeightMap()
        {
            int[][] heightMap = new int[levelMap.size][];

            for (int i = levelMap.size - 1; i >= 0; i--)
            {
                heightMap[i] = new int[levelMap.size];

                for (int j = levelMap.size - 1; j >= 0; j--)
                {
                    float maskValue = MaskPower(i, j);

                    // Raw height is the masked noise scaled to 0..altitudeAmplitude, and cells
                    // where the mask reaches 1 get raw height 0. Example: noise 0.52, delta 0.05,
                    // mask 0.3 and amplitude 400 give 0.57 * 0.7 * 400 = 159.6, floored to 159.
                    heightMap[i][j] = Map(0, altitudeAmplitude, (FractalBrownianMotion(i, j, altitudeNoise) + overallDelta) * (1f - maskValue));
                }
            }

            return heightMap;
        }

        private void ApplyHeightMapAndAddTerrain(int[][] heightMap, out int highestAltitude, out Vector2I highestPosition, List<Vector2I> underwaterPositions, List<Vector2I> overwaterPositions, int seaLevel)
        {
            // The scan runs backwards from the last row and column, so the neighbours at i+1 and
            // j+1 read below are already final and shifted.
            highestAltitude = 0;
            highestPosition = new Vector2I();

            for (int i = levelMap.size - 1; i >= 0; i--)
            {
                for (int j = levelMap.size - 1; j >= 0; j--)
                {
                    if (heightMap[i][j] >= seaLevel)
                    {
                        int? maxNeighbourHeight = null;
                        // Only the neighbours at i+1 and j+1 are compared, and a missing one on
                        // the last row or column is skipped; if only the j+1 neighbour exists, the
                        // Max starts from 0, so a negative neighbour counts as 0.
                        if (i < levelMap.size - 1)
                        {
                            maxNeighbourHeight = heightMap[i + 1][j];
                        }
                        if (j < levelMap.size - 1)
                        {
                            maxNeighbourHeight = Mathf.Max(maxNeighbourHeight ?? 0, heightMap[i][j + 1]);
                        }

                        if(maxNeighbourHeight.HasValue)
                        {
                            // A land cell may sit at most southToNorthMaxNegativeAltDiff below its
                            // higher south-side neighbour. The neighbours are already shifted by
                            // the sea level, so it is added back. Example: with a neighbour at
                            // altitude 50 and a limit of 5, a cell at altitude 40 is raised to 45.
                            int minAltitude = maxNeighbourHeight.Value + seaLevel - southToNorthMaxNegativeAltDiff;
                            if (heightMap[i][j] < minAltitude)
                            {
                                heightMap[i][j] = minAltitude;
                            }
                        }

                        // It keeps a land cell from being flattened to altitude 0 once the sea
                        // level is subtracted.
                        if (heightMap[i][j] == seaLevel)
                        {
                            heightMap[i][j] = seaLevel + 1;
                        }
                    }
                    else if (heightMap[i][j] > seaLevel - GameConstants.Instance.minWaterDepthUnderSand)
                    {
                        // Ensure min water depth under sand
                        heightMap[i][j] = seaLevel - GameConstants.Instance.minWaterDepthUnderSand;
                    }

                    // The first cell visited always seeds the maximum, and after that ties keep
                    // the earlier-scanned position; heights compared here are raw, before the
                    // shift below.
                    if (i == levelMap.size - 1 && j == levelMap.size - 1 || heightMap[i][j] > highestAltitude)
                    {
                        highestAltitude = heightMap[i][j];
                        highestPosition = new Vector2I(i, j);
                    }

                    // After this shift the sea level is altitude 0, negative values are water
                    // depth, and every underwater cell is at least minWaterDepthUnderSand deep;
                    // later steps receive this shifted heightMap.
                    heightMap[i][j] -= seaLevel;
                    
                    Vector2I position = new Vector2I(i, j);
                    levelMap.GetCell(position).Altitude = heightMap[i][j];

                    if (heightMap[i][j] < 0)
                    {
                        underwaterPositions.Add(position);
                    }
                    else
                    {
                        overwaterPositions.Add(position);
                    }
                }
            }
        }

        /// <summary>
        /// Groups underwater cells by depth band so each biome is applied once to its whole group,
        /// which lets ApplyBiome spread ground covers and main elements across the group by count.
        /// </summary>
        private void SetUnderwaterBiomes(int[][] heightMap, List<Vector2I> underwaterPositions)
        {
            Dictionary<Biome, List<Vector2I>> underwaterPositionsPerBiome = new Dictionary<Biome, List<Vector2I>>();

            foreach (Vector2I position in underwaterPositions)
            {
                Biome underwaterBiome = GetUnderwaterBiome(heightMap[position.x][position.y]);

                List<Vector2I> underwaterPositionsWithSameBiome = null;
                if (!underwaterPositionsPerBiome.TryGetValue(underwaterBiome, out underwaterPositionsWithSameBiome))
                {
                    underwaterPositionsWithSameBiome = new List<Vector2I>();
                    underwaterPositionsPerBiome.Add(underwaterBiome, underwaterPositionsWithSameBiome);
                }

                underwaterPositionsWithSameBiome.Add(position);
                // Water height equals the cell's depth, so a cell at altitude -20 gets water 20
                // high and its surface sits at 0.
                SetWaterHeight(-heightMap[position.x][position.y], position);
            }

            foreach (Biome underwaterBiome in underwaterPositionsPerBiome.Keys)
            {
                ApplyBiome(underwaterPositionsPerBiome[underwaterBiome], underwaterBiome);
            }
        }

        /// <summary>
        /// Bands are tested from the deepest up with strict bounds; with the defaults, -70 is deep,
        /// -40 medium, -20 shallow, and -12 or -5 extremely shallow.
        /// </summary>
        private Biome GetUnderwaterBiome(int altitude)
        {
            if (altitude < deepWaterMaxAltitude)
            {
                return deepWaterBiome;
            }
            if (altitude < mediumWaterMaxAltitude)
            {
                return mediumWaterBiome;
            }
            if (altitude < shallowWaterMaxAltitude)
            {
                return shallowWaterBiome;
            }

            return extremelyShallowWaterBiome;
        }

        /// <summary>
        /// Splits land into a tree of shares, where each split by GetIdealNoiseThreshold puts about
        /// the given proportion below a noise threshold: low land becomes beach, swamp or clay, and
        /// high land becomes grassland, forest, forest border, shale, granite or one of three ores.
        /// Biomes go on first, then every map cell gets its rock-layer terrain from the stored
        /// thresholds.
        /// </summary>
        private void SetOverwaterBiomes(int[][] heightMap, int highestAltitude, List<Vector2I> overwaterPositions)
        {
            // The five results are discarded; these calls matter only for their effect on the
            // shared Random state before the biome draws below.
            for (int p = 0; p < 5; p++)
            {
                Random.Range(0, 1);
            }

            List<Vector2I> lowPositions = new List<Vector2I>();
            List<Vector2I> highPositions = new List<Vector2I>(); // Above 'low' altitude

            // Cells at or below this altitude count as low. Example: lowBiomesProportion 0.3 looks
            // for the first altitude at which fewer than 70% of the land cells are at or above it.
            int lowBiomesMinAltitude = GetIdealLowBiomesAltitude(overwaterPositions, heightMap, highestAltitude);

            foreach (Vector2I position in overwaterPositions)
            {
                if (heightMap[position.x][position.y] <= lowBiomesMinAltitude)
                {
                    lowPositions.Add(position);
                }
                else
                {
                    highPositions.Add(position);
                }
            }

            // About swampProportion of the low cells, the ones lowest in vegetal noise, become
            // swamp ground and the rest stay beach sand; clay then takes about clayProportion of
            // the swamp cells.
            GetIdealNoiseThreshold(vegetalNoise, swampProportion, lowPositions, out List<Vector2I> swampPositions, out List<Vector2I> sandPositions);
            GetIdealNoiseThreshold(clayNoise, clayProportion, swampPositions, out List<Vector2I> clayPositions, out List<Vector2I> swampOnlyPositions);

            // Terrain > Ore > Mineral
            GetIdealNoiseThreshold(vegetalNoise, vegetalProportion, highPositions, out List<Vector2I> grasslandPositions, out List<Vector2I> barelandPositions);
            // About grasslandProportion of the vegetated high cells become grassland and the rest
            // forest; the forest cells lowest in grassland noise, about forestBorderProportion of
            // them, become the forest border.
            GetIdealNoiseThreshold(grasslandNoise, grasslandProportion, grasslandPositions, out List<Vector2I> grasslandOnlyPositions, out List<Vector2I> forestPositions);
            GetIdealNoiseThreshold(grasslandNoise, forestBorderProportion, forestPositions, out List<Vector2I> extremeForestPositions, out List<Vector2I> middleForestPositions);

            // These thresholds are kept because GetRockLayer repeats the same comparisons for
            // every cell. Bare land below shaleThreshold is shale; the rest splits at oreThreshold
            // into ore ground and granite, and ore ground splits by ore noise into cassiterite,
            // malachite and magnetite.
            shaleThreshold = GetIdealNoiseThreshold(terrainNoise, shaleProportion, barelandPositions, out List<Vector2I> shalePositions, out List<Vector2I> deepOrePositions);

            oreThreshold = GetIdealNoiseThreshold(terrainNoise, oreProportion, deepOrePositions, out List<Vector2I> oreMineralPositions, out List<Vector2I> generalMineralPositions);

            cassiteriteThreshold = GetIdealNoiseThreshold(oreNoise, cassiteriteProportion, oreMineralPositions, out List<Vector2I> cassiteritePositions, out List<Vector2I> malachiteOrMagnetitePositions);
            malachiteThreshold = GetIdealNoiseThreshold(oreNoise, malachiteProportion, malachiteOrMagnetitePositions, out List<Vector2I> malachitePositions, out List<Vector2I> magnetitePositions);

            // Biomes are applied in this fixed order; ApplyBiome draws from Random, so reordering
            // these calls changes which cells get which covers.
            ApplyBiome(sandPositions, beachBiome);
            ApplyBiome(swampOnlyPositions, swampBiome);
            ApplyBiome(clayPositions, clayBiome);
            ApplyBiome(grasslandOnlyPositions, grasslandBiome);
            ApplyBiome(middleForestPositions, forestBiome);
            ApplyBiome(extremeForestPositions, forestBorderBiome);
            ApplyBiome(shalePositions, shaleRockBiome);
            ApplyBiome(generalMineralPositions, graniteRockBiome);
            ApplyBiome(cassiteritePositions, cassiteriteBiome);
            ApplyBiome(malachitePositions, malachiteBiome);
            ApplyBiome(magnetitePositions, magnetiteBiome);

            // Terrain comes last and covers every cell, water included; SetTerrain replaces any
            // terrain with another prefab id that a biome placed earlier, so the rock layer
            // decides each cell's final terrain.
            for (int i = levelMap.size - 1; i >= 0; i--)
            {
                for (int j = levelMap.size - 1; j >= 0; j--)
                {
                    GenerateTerrain(new Vector2I(i, j));
                }
            }
        }

        /// <summary>
        /// Repeats the chain of splits from SetOverwaterBiomes with the same noises and thresholds;
        /// ore noise is sampled only for cells in the ore band, between shaleThreshold and
        /// oreThreshold.
        /// </summary>
        private RockLayer GetRockLayer(Vector2I pos, float terrainNoiseValue)
        {
            if (terrainNoiseValue < shaleThreshold)
            {
                return RockLayer.Shale;
            }
            else if (terrainNoiseValue < oreThreshold)
            {
                //Ore
                float oreNoiseValue = FractalBrownianMotion(pos.x, pos.y, oreNoise);
                if (oreNoiseValue < cassiteriteThreshold)
                {
                    return RockLayer.Cassiterite;
                }
                else if (oreNoiseValue < malachiteThreshold)
                {
                    return RockLayer.Malachite;
                }
                else
                {
                    return RockLayer.Magnetite;
                }
            }
            else
            {
                //General
                return RockLayer.Granite;
            }
        }

        public enum RockLayer { Granite, Shale, Cassiterite, Magnetite, Malachite }

        /// <summary>
        /// Maps a rock layer to its terrain prefab; none of the five named values reaches the
        /// default branch.
        /// </summary>
        private MapEntity GetTerrainPrefab(RockLayer rockLayer)
        {
            switch (rockLayer)
            {
                case RockLayer.Granite:
                    return graniteTerrainPrefab;
                case RockLayer.Shale:
                    return shaleTerrainPrefab;
                case RockLayer.Magnetite:
                    return magnetiteTerrainPrefab;
                case RockLayer.Malachite:
                    return malachiteTerrainPrefab;
                case RockLayer.Cassiterite:
                    return cassiteriteTerrainPrefab;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Batch form: every cell gets the biome's soil layers, then ground covers and main
        /// elements are spread by count. Each kind draws cells without replacement from its own
        /// fresh copy of the list, so a cell gets at most one ground cover and at most one main
        /// element, and possibly one of each.
        /// </summary>
        private void ApplyBiome(List<Vector2I> positions, Biome biome)
        {
            if (generateBiomes)
            {
                foreach (Vector2I position in positions)
                {
                    // The order of the soil layers in the biome becomes layerIndex 0, 1, 2 and so
                    // on.
                    for (int i = 0; i < biome.soilLayers.Length; ++i)
                    {
                        AddSoilLayer(biome.soilLayers[i], i, position);
                    }
                }

                List<Vector2I> positionsLeft = new List<Vector2I>(positions);
                // Thresholds are cumulative counts: with 10 cells and thresholds {3, 5}, three
                // random cells get cover 0, two more get cover 1 and five get none. The last
                // threshold must not exceed the cell count, because taking an element from an
                // empty list throws.
                int[] groundCoverThresholds = biome.GetGroundCoverIntThresholds(positions.Count);
                int currentIndex = 0;
                for (int i = 0; i < groundCoverThresholds.Length; ++i)
                {
                    for (; currentIndex < groundCoverThresholds[i]; ++currentIndex)
                    {
                        int randomIndex = Random.Range(0, positionsLeft.Count);
                        Vector2I randomPosition = positionsLeft[randomIndex];
                        positionsLeft.RemoveAt(randomIndex);

                        AddEntityAtPos(biome.groundCovers[i].mapEntity, randomPosition);
                    }
                }

                positionsLeft = new List<Vector2I>(positions);
                int[] mainElementThresholds = biome.GetMainElementThresholds(positions.Count);
                currentIndex = 0;
                for (int i = 0; i < mainElementThresholds.Length; ++i)
                {
                    MapEntity mainElementEntity = biome.mainElement[i].mapEntity;
                    // A main element that is a soil layer goes on as layer 0; anything else is
                    // placed as an ordinary entity.
                    SoilLayer mainElement = mainElementEntity.GetComponent<SoilLayer>();

                    for (; currentIndex < mainElementThresholds[i]; ++currentIndex)
                    {
                        int randomIndex = Random.Range(0, positionsLeft.Count);
                        Vector2I randomPosition = positionsLeft[randomIndex];
                        positionsLeft.RemoveAt(randomIndex);

                        if (mainElement != null)
                        {
                            List<SoilLayer> soilLayers = levelMap.GetEntityComponentsAtPos<SoilLayer>(randomPosition);

                            foreach (SoilLayer soilLayer in soilLayers)
                            {
                                // Each existing layer's index grows by one and its renderer is
                                // redrawn before the new layer takes index 0.
                                ++soilLayer.layerIndex;
                                soilLayer.soilLayerRenderer.UpdateRenderer(levelMap);
                            }

                            AddSoilLayer(mainElement, 0, randomPosition);
                        }
                        else
                        {
                            AddEntityAtPos(mainElementEntity, randomPosition);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Redraws every terrain renderer once, after the rivers have changed altitudes and biomes.
        /// </summary>
        private void UpdateAllTerrainRenderers()
        {
            for (int i = 0; i < levelMap.size; ++i)
            {
                for (int j = 0; j < levelMap.size; ++j)
                {
                    TerrainRenderer terrainRenderer = levelMap.GetEntityComponentAtPos<TerrainRenderer>(i, j);
                    if (terrainRenderer != null)
                    {
                        terrainRenderer.UpdateRenderer(levelMap);
                    }
                }
            }
        }

        /// <summary>
        /// Single-cell form, used for river cells: the biome's GetGroundCover and GetMainElement
        /// pick the entities for this one cell, and the cell's terrain renderer is redrawn at once
        /// instead of in a later pass.
        /// </summary>
        private void ApplyBiome(Vector2I pos, Biome biome)
        {
            if (generateBiomes)
            {
                for (int i = 0; i < biome.soilLayers.Length; ++i)
                {
                    AddSoilLayer(biome.soilLayers[i], i, pos);
                }

                // AddEntityAtPos ignores a null prefab, so a null ground cover adds nothing.
                AddEntityAtPos(biome.GetGroundCover(), pos);

                MapEntity mainElementEntity = biome.GetMainElement();

                
                if (mainElementEntity != null)
                {
                    
                    SoilLayer mainElement = mainElementEntity.GetComponent<SoilLayer>();

                    if (mainElement != null)
                    {
                        List<SoilLayer> soilLayers = levelMap.GetEntityComponentsAtPos<SoilLayer>(pos);

                        foreach(SoilLayer soilLayer in soilLayers)
                        {
                            ++soilLayer.layerIndex;
                            soilLayer.soilLayerRenderer.UpdateRenderer(levelMap);
                        }

                        AddSoilLayer(mainElement, 0, pos);
                    }
                    else
                    {
                        AddEntityAtPos(mainElementEntity, pos);
                    }
                }

                TerrainRenderer terrainRenderer = levelMap.GetEntityComponentAtPos<TerrainRenderer>(pos);
                if (terrainRenderer != null)
                {
                    terrainRenderer.UpdateRenderer(levelMap);
                }
            }
        }

        private RockLayer GenerateTerrain(Vector2I pos)
        {
            float terrainNoiseValue = FractalBrownianMotion(pos.x, pos.y, terrainNoise);

            RockLayer rockLayer = GetRockLayer(pos, terrainNoiseValue);

            SetTerrain(pos, GetTerrainPrefab(rockLayer));
            return rockLayer;
        }

        /// <summary>
        /// Terrain is set first, so the terrain renderer update inside ApplyBiome works on the new
        /// terrain.
        /// </summary>
        private void GenerateTerrainAndBiome(Vector2I pos, Biome forcedBiome = null)
        {
            GenerateTerrain(pos);
            if (forcedBiome != null)
            {
                ApplyBiome(pos, forcedBiome);
            }
        }

        /// <summary>
        /// Copying the prefab name keeps Unity's "(Clone)" suffix off the instance; the renderer is
        /// initialised before the layer is added to the map.
        /// </summary>
        private void AddSoilLayer(SoilLayer soilLayerPrefab, int layerIndex, Vector2I pos)
        {
            SoilLayer soilLayer = Instantiate(soilLayerPrefab);
            soilLayer.name = soilLayerPrefab.name;
            soilLayer.layerIndex = layerIndex;
            soilLayer.soilLayerRenderer.OnInit();

            levelMap.AddEntity(soilLayer.GetComponent<MapEntity>(), pos, true);
        }

        /// <summary>
        /// Places one instance of a prefab at pos unless the prefab is null, not included on the
        /// map there, out of bounds, blocked by a colliding entity or over its quantity cap.
        /// Terrain prefabs go through SetTerrain instead.
        /// </summary>
        private void AddEntityAtPos(MapEntity mapEntityPrefab, Vector2I pos)
        {
            if (mapEntityPrefab != null && MapUtility.IsIncludedOnMap(mapEntityPrefab, pos, levelMap))
            {
                if(mapEntityPrefab.GetComponent<Jalmeria.Map.Terrain>() != null)
                    SetTerrain(pos, mapEntityPrefab);
                else
                {
                    bool multiPosition = mapEntityPrefab.physicsModel.Width > 1 || mapEntityPrefab.physicsModel.Height > 1;
                    // Multi-cell footprints are shifted so that pos sits near their middle: a 3 by
                    // 2 prefab at (10, 10) is placed from (9, 9). Only multi-cell placements are
                    // bounds-checked here.
                    Vector2I position = multiPosition ? (pos + new Vector2I(-mapEntityPrefab.physicsModel.Width / 2, -mapEntityPrefab.physicsModel.Height / 2)) : pos;
                    bool validPosition = !multiPosition || levelMap.IsValidPosition(position);

                    if (validPosition)
                    {

                        if (MapUtility.GetCollidingEntities(levelMap, mapEntityPrefab, position.x, position.y).Count == 0)
                        {
                            QuantityLimitedEntityData quantityLimitedEntityData;
                            // The cap is checked only after the collision test, so refused
                            // placements do not use up the count, and the count rises before the
                            // instance is created.
                            if (quantityLimitedEntitiesDataDictionary.TryGetValue(mapEntityPrefab, out quantityLimitedEntityData))
                            {
                                if (quantityLimitedEntityData.currentAmount < quantityLimitedEntityData.maxAmount)
                                {
                                    quantityLimitedEntityData.currentAmount++;
                                }
                                else
                                {
                                    return;
                                }
                            }

                            MapEntity entity = Instantiate(mapEntityPrefab);
                            entity.name = mapEntityPrefab.name;
                            entity.positionOnMap = position;

                            MapEntityRenderer renderer = entity.GetComponent<MapEntityRenderer>();
                            if (renderer != null)
                            {
                                renderer.OnInit();
                            }

                            Fish fish = entity.GetComponent<Fish>();

                            if (fish != null)
                            {
                                fish.basePosition = entity.positionOnMap;
                                fish.currentFishCount = fish.maxFishCount;
                            }

                            OreVein oreVein = entity.GetComponent<OreVein>();

                            if (oreVein != null)
                            {
                                // The int overload of Random.Range excludes its maximum, so a vein
                                // holds from minOreInMine up to maxOreInMine - 1.
                                oreVein.remainingAmount = Random.Range(GameConstants.Instance.minOreInMine, GameConstants.Instance.maxOreInMine);
                            }

                            // OnInit runs after the position and components are set up and before
                            // the entity joins the map.
                            entity.OnInit(levelMap);

                            levelMap.AddEntity(entity, true, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a terrain when the cell has none; otherwise it replaces the current terrain only
        /// when the PrefabIdentifier ids differ, so setting the same terrain twice keeps the
        /// existing entity. Both the prefab and the current terrain must carry a PrefabIdentifier.
        /// </summary>
        private void SetTerrain(Vector2I pos, MapEntity newTerrainPrefab)
        {
            Jalmeria.Map.Terrain currentTerrain = levelMap.GetEntityComponentAtPos<Jalmeria.Map.Terrain>(pos);

            if (currentTerrain == null)
            {
                MapEntity newTerrainEntity = Instantiate(newTerrainPrefab);
                newTerrainEntity.name = newTerrainPrefab.name;
                levelMap.AddEntity(newTerrainEntity, pos, true);
            }
            else if (newTerrainPrefab.GetComponent<PrefabIdentifier>().id != currentTerrain.GetComponent<PrefabIdentifier>().id)
            {
                MapEntity newTerrainEntity = Instantiate(newTerrainPrefab);
                newTerrainEntity.name = newTerrainPrefab.name;
                levelMap.ReplaceEntity(currentTerrain.GetComponent<MapEntity>(), newTerrainEntity);
            }
        }

        private float CalculateMaxDistToCenter()
        {
            switch (distanceCalculationType)
            {
                case DistanceCalculationType.Real:
                    // With size 64, Real gives sqrt(32² * 2) ≈ 45.25 and the other metrics give
                    // 32; size / 2 is integer division, so odd sizes round down.
                    return Mathf.Sqrt(Mathf.Pow(levelMap.size / 2, 2f) * 2f);
                case DistanceCalculationType.Manhattan:
                case DistanceCalculationType.Other:
                default:
                    // This branch also stores the value in the field, and Initialize then assigns
                    // the same result again.
                    return maxDistToCenter = levelMap.size / 2;
            }
        }

        /// <summary>
        /// Returns 0 within maskMinDist of the centre and rises linearly to 1 at maxDistToCenter.
        /// Example with size 64, Manhattan, maskMinDist 15 and maxDistToCenter 32: cell (52, 32) is
        /// 20 away, giving (20 - 15) / 17 ≈ 0.29. In the outer band of 6 cells along the square
        /// border, a second ramp climbs to 1 at distance size / 2, and the larger of the two values
        /// wins.
        /// </summary>
        private float MaskPower(int i, int j)
        {
            float distToCenter;

            switch (distanceCalculationType)
            {
                case DistanceCalculationType.Real:
                    distToCenter = Mathf.Sqrt(Mathf.Pow(Mathf.Abs(i - levelMap.size / 2), 2) + Mathf.Pow(Mathf.Abs(j - levelMap.size / 2), 2));
                    break;
                case DistanceCalculationType.Manhattan:
                    distToCenter = Mathf.Abs(i - levelMap.size / 2) + Mathf.Abs(j - levelMap.size / 2);
                    break;
                case DistanceCalculationType.Other:
                default:
                    distToCenter = Mathf.Max(Mathf.Abs(i - levelMap.size / 2), Mathf.Abs(j - levelMap.size / 2));
                    break;
            }

            float linearMask = 0f;
            // The second test avoids dividing by zero when maskMinDist equals maxDistToCenter; in
            // that case the mask stays 0 everywhere.
            if (distToCenter >= maskMinDist && (maxDistToCenter - maskMinDist) != 0)
            {
                linearMask = Mathf.Min(1f, (distToCenter - maskMinDist) / (maxDistToCenter - maskMinDist));

                // Conic stuff
                float innerConeWidth = 6f; // (Width of 1 "side")
                float innerConeMaxSize = levelMap.size / 2;
                float innerConeMinSize = innerConeMaxSize - innerConeWidth;
                // The border ramp uses the largest axis distance whatever metric was chosen, so it
                // follows the map's square edges.
                float squareDistToCenter = Mathf.Max(Mathf.Abs(i - levelMap.size / 2), Mathf.Abs(j - levelMap.size / 2));

                if (squareDistToCenter >= innerConeMinSize && (innerConeMaxSize - innerConeMinSize) != 0)
                {
                    float distIntoCone = squareDistToCenter - innerConeMinSize;

                    // The ramp starts at the linear mask's value for distance innerConeMinSize and
                    // climbs by (1 - start) / 6 per cell.
                    float innerConeStartValue = Mathf.Min(1f, (innerConeMinSize - maskMinDist) / (maxDistToCenter - maskMinDist));
                    float innerConeCurrentMask = innerConeStartValue + (1f - innerConeStartValue) / innerConeWidth * distIntoCone;

                    return Mathf.Max(innerConeCurrentMask, linearMask);
                }
                else
                {
                    return linearMask;
                }
            }
            else
            {
                return 0f;
            }
        }

        /// <summary>
        /// Linear rescale of a normalised value, floored: Map(0, 400, 0.399) gives floor(159.6) =
        /// 159.
        /// </summary>
        private int Map(int destMin, int destMax, float value)
        {
            return Mathf.FloorToInt(value * (destMax - destMin) + destMin);
        }

        /// <summary>
        /// Sums octaves of Mathf.PerlinNoise, doubling the frequency and multiplying the amplitude
        /// by persistence each time, then divides by the total amplitude to give a weighted
        /// average. With 3 octaves and persistence 0.5, the weights are 1, 0.5 and 0.25, summing to
        /// 1.75. Zero octaves gives 0 / 0, which is NaN.
        /// </summary>
        private float FractalBrownianMotion(float x, float z, int octaves, float persistence)
        {
            float total = 0;
            float frequency = 1;
            float amplitude = 1;
            float maxValue = 0;

            for (int i = 0; i < octaves; i++)
            {
                total += Mathf.PerlinNoise(x * frequency, z * frequency) * amplitude;

                maxValue += amplitude;

                amplitude *= persistence;
                frequency *= 2;
            }

            return total / maxValue;
        }

        /// <summary>
        /// Raises the cell's PolygonCollider2D vertically by the water height, never by a negative
        /// amount, plus any extra offset; the cell must have that collider.
        /// </summary>
        private void UpdateColliderOffset(Vector2I pos, int waterHeight, int additionnalOffset = 0)
        {
            var collider = levelMap.GetCell(pos).GetComponent<PolygonCollider2D>();
            collider.offset = new Vector2(collider.offset.x, Mathf.Max(0, waterHeight) + additionnalOffset);
        }

        /// <summary>
        /// A positive height creates or resizes the cell's water entity, and zero or less removes
        /// it. New water starts with coast waves off until UpdateWaterRenderers runs. The collider
        /// offset is updated in every case.
        /// </summary>
        private void SetWaterHeight(int newWaterHeight, Vector2I pos)
        {
            WaterRenderer waterRenderer = levelMap.GetEntityComponentAtPos<WaterRenderer>(pos);
            if (newWaterHeight > 0)
            {
                // Add new entity
                if (waterRenderer == null)
                {
                    var water = Instantiate(waterPrefab);
                    water.name = waterPrefab.name;
                    waterRenderer = water.GetComponent<WaterRenderer>();
                    waterRenderer.enableCoastWaves = false;
                    waterRenderer.height = newWaterHeight;
                    levelMap.AddEntity(water, pos, true);
                }
                // Update height
                else
                {
                    waterRenderer.ChangeWaterHeight(newWaterHeight);
                }
            }
            // Remove entity (no water)
            else if (waterRenderer != null)
                levelMap.RemoveEntity(waterRenderer.GetComponent<MapEntity>(), true);
            UpdateColliderOffset(pos, newWaterHeight, 0);
        }

        /// <summary>
        /// Scales the cell coordinates by the layer's smooth factor and by globalSmoothFactor, then
        /// adds the layer's offsets, so different offsets sample different regions of the same
        /// Perlin field.
        /// </summary>
        private float FractalBrownianMotion(float x, float y, NoiseParameters noiseParameters)
        {
            return FractalBrownianMotion(x * noiseParameters.smooth * globalSmoothFactor + noiseParameters.Dx,
                y * noiseParameters.smooth * globalSmoothFactor + noiseParameters.Dy,
                noiseParameters.octaves,
                noiseParameters.persistence);
        }

        private Vector2I GetHighestSouthernNeighbour(Vector2I position, bool considerWaterAltitude = false, int addValueToNonWaterCells = 0)
        {
            return GetExtremeSouthernNeighbour(position, false, considerWaterAltitude, addValueToNonWaterCells);
        }

        private Vector2I GetLowestSouthernNeighbour(Vector2I position, bool considerWaterAltitude = false, int addValueToNonWaterCells = 0)
        {
            return GetExtremeSouthernNeighbour(position, true, considerWaterAltitude, addValueToNonWaterCells);
        }

        /// <summary>
        /// Southern neighbours here are the cells at x+1 and y+1, the directions in which rivers
        /// run.
        /// </summary>
        private Vector2I GetExtremeSouthernNeighbour(Vector2I position, bool lookingForMinimum, bool considerWaterAltitude = false, int addValueToNonWaterCells = 0)
        {
            return GetExtremeAltitudePos(new Vector2I[] {
                new Vector2I(position.x + 1, position.y),
                new Vector2I(position.x, position.y + 1)
            }, lookingForMinimum, considerWaterAltitude, addValueToNonWaterCells);
        }

        /// <summary>
        /// Checks all four axis neighbours; GetExtremeAltitudePos handles ties and edge cells.
        /// </summary>
        private Vector2I GetLowestNeighbour(Vector2I position, bool considerWaterAltitude = false, int addValueToNonWaterCells = 0)
        {
            return GetExtremeAltitudePos(new Vector2I[] {
                new Vector2I(position.x + 1, position.y),
                new Vector2I(position.x - 1, position.y),
                new Vector2I(position.x, position.y + 1),
                new Vector2I(position.x, position.y - 1)
            }, true, considerWaterAltitude, addValueToNonWaterCells);
        }

        /// <summary>
        /// Picks the lowest or highest valid position in the array: ties keep the earlier entry,
        /// positions off the map are skipped, and if none is valid a default Vector2I is returned.
        /// With considerWaterAltitude the water surface is compared, and cells without water are
        /// shifted by addValueToNonWaterCells, so -5 makes a dry cell at 35 compete as 30.
        /// </summary>
        private Vector2I GetExtremeAltitudePos(Vector2I[] positions, bool lookingForMinimum, bool considerWaterAltitude, int addValueToNonWaterCells = 0)
        {
            int extremeAltitude = 0;
            Vector2I? extremePos = null;
            for (int i = 0; i < positions.Length; ++i)
            {
                Vector2I neighbour = positions[i];

                if (levelMap.IsValidPosition(neighbour))
                {
                    int altitude;
                    if (considerWaterAltitude)
                    {
                        altitude = MapUtility.GetWaterAltitude(neighbour, levelMap);
                        // A water altitude equal to the ground altitude marks a cell with no
                        // water.
                        if (altitude == levelMap.GetCell(neighbour).Altitude)
                        {
                            altitude += addValueToNonWaterCells;
                        }
                    }
                    else
                    {
                        altitude = levelMap.GetCell(neighbour).Altitude;
                    }
                    
                    if (!extremePos.HasValue || (lookingForMinimum && altitude < extremeAltitude) || (!lookingForMinimum && altitude > extremeAltitude))
                    {
                        extremeAltitude = altitude;
                        extremePos = neighbour;
                    }
                }
            }

            return extremePos.HasValue ? extremePos.Value : new Vector2I();
        }

        /// <summary>
        /// Starts a cell-by-cell river at the lowest of startPos's four neighbours and lets
        /// SetRiver follow it downhill.
        /// </summary>
        private void CreateRiver(Vector2I startPos)
        {
            SetRiver(GetLowestNeighbour(startPos));
        }

        /// <summary>
        /// Turns one cell into river and recurses into its lowest neighbour at x+1 or y+1 until
        /// that neighbour already holds water; the recursion depth equals the river length.
        /// </summary>
        private void SetRiver(Vector2I pos)
        {
            GenerateTerrainAndBiome(pos, riverBiome);

            // Every entity on the cell without a Terrain component is removed after the river
            // biome is applied; the index steps back after each removal so that the same slot is
            // checked again.
            List<MapEntity> usedEntities = levelMap.EntitiesByPos[pos.x][pos.y];
            for (int i = 0; i < usedEntities.Count; ++i)
            {
                if (usedEntities[i].GetComponent<Jalmeria.Map.Terrain>() == null)
                {
                    levelMap.RemoveEntity(usedEntities[i], true);
                    --i;
                }
            }

            // The target water surface comes from the lowest neighbour, with dry neighbours
            // counted riverBankMinHeight lower; a dry neighbour at 35 with a bank height of 5
            // gives a water altitude of 30.
            Vector2I lowestNeighbour = GetLowestNeighbour(pos, true, -riverBankMinHeight);
            int waterAltitude = MapUtility.GetWaterAltitude(lowestNeighbour, levelMap);

            if (waterAltitude == levelMap.GetCell(lowestNeighbour).Altitude)
            {
                waterAltitude -= riverBankMinHeight;
            }

            // wantedCellAltitude is the surface the river would have over the current bed, which
            // is bed + 10. If that is above the target, the bed sinks to the target minus 10, with
            // a target below 0 treated as 0: a bed of 30 with a target of 30 becomes a bed of 20
            // with its surface at 30.
            int wantedCellAltitude = levelMap.GetCell(pos).Altitude + MAX_TRIES;

            if (wantedCellAltitude > waterAltitude)
            {
                levelMap.GetCell(pos).Altitude = Mathf.Max(0, waterAltitude) - MAX_TRIES;
            }

            // River water is always 10 deep, the value of MAX_TRIES.
            const int waterHeight = MAX_TRIES;
            SetWaterHeight(waterHeight, pos);

            // The downstream cell is chosen by raw ground altitude, not by water level.
            Vector2I neighbour = GetLowestSouthernNeighbour(pos);
            int neighbourWaterHeight = MapUtility.GetWaterHeight(neighbour, levelMap);

            // When the downstream cell already holds water the river ends here, and if the old
            // surface was below that water's surface the bed is raised so that both surfaces meet:
            // water 8 deep on ground at 20 gives a surface of 28, so the bed becomes 18.
            if(neighbourWaterHeight > 0)
            {
                int neighbourHeight = neighbourWaterHeight + levelMap.GetCell(neighbour).Altitude;

                if(wantedCellAltitude < neighbourHeight)
                {
                    levelMap.GetCell(pos).Altitude = neighbourHeight - waterHeight;
                }
            }
            else
            {
                // A dry downstream cell continues the river.
                SetRiver(neighbour);
            }
        }

        /// <summary>
        /// Turns coast waves on for all water and refreshes the waterfalls at each water cell;
        /// rendering is skipped in no-graphics mode, but the waterfalls are still updated.
        /// </summary>
        private void UpdateWaterRenderers()
        {
            WaterRenderer[] waterRenderers = levelMap.ListMapEntitiesWithComponent<WaterRenderer>(false);
            foreach (WaterRenderer waterRenderer in waterRenderers)
            {
                waterRenderer.enableCoastWaves = true;
                if (!LevelMap.NO_GRAPHICS_MODE)
                {
                    waterRenderer.UpdateRenderer(levelMap);
                }
                MapUtility.UpdateWaterfallsAtPos(levelMap, waterRenderer.GetComponent<MapEntity>().positionOnMap, nwWaterfallPrefab, neWaterfallPrefab);
            }
        }

        // Promt-ed for a 64 bits number to "reconstruct"
        public static long IntSeedToLongSeed(int intSeed)
        {
            // Shifts the whole int range up by 2^31 into 0..4294967295: -5 gives 2147483643 and 0
            // gives 2147483648.
            return (long)intSeed - int.MinValue;
        }

        // Promt-ed for a 64 bits number let its mod fit within 32 bits
        public static int LongSeedToIntSeed(long longSeed)
        {
            // Reduces the seed with Utility.Modulus by uint.MaxValue (4294967295, one less than
            // 2^32), then shifts it down by 2^31; a modulus result r becomes r - 2147483648, which
            // undoes IntSeedToLongSeed for every r below uint.MaxValue.
            long modulusValue = (long)uint.MaxValue;
            return (int)(Utility.Modulus(longSeed, modulusValue) + int.MinValue);
        }

        public static string GetRandomSeed()
        {
            // The int overload of Random.Range excludes its maximum, so int.MaxValue is never
            // drawn and the long never reaches uint.MaxValue; the draw uses the shared Random
            // state.
            return IntSeedToLongSeed(Random.Range(int.MinValue, int.MaxValue)).ToString();
        }

        /// <summary>
        /// Share of cells at or above an altitude, over the given positions or over the whole map
        /// when none are given; an empty position list gives 0f / 0, which is NaN.
        /// </summary>
        private float GetCellProportionAbove(int altitude, int[][] heightMap, List<Vector2I> positions = null)
        {
            int cellsAbove = 0;

            if (positions != null)
            {
                foreach (Vector2I position in positions)
                {
                    if (heightMap[position.x][position.y] >= altitude)
                    {
                        ++cellsAbove;
                    }
                }

                return (float)cellsAbove / positions.Count;
            }

            for (int i = 0; i < heightMap.Length; ++i)
            {
                for (int j = 0; j < heightMap[0].Length; ++j)
                {
                    if (heightMap[i][j] >= altitude)
                    {
                        ++cellsAbove;
                    }
                }
            }

            // The whole-map count takes every row to have the length of row 0.
            return (float)cellsAbove / (heightMap.Length * heightMap[0].Length);
        }

        private int GetIdealWaterLevel(int[][] heightMap)
        {
            return SearchIdealAltitude(heightMap, 0, altitudeAmplitude, emergedCellsProportion);
        }

        private int GetIdealLowBiomesAltitude(List<Vector2I> positions, int[][] heightMap, int highestAltitude)
        {
            return SearchIdealAltitude(heightMap, 0, highestAltitude, 1 - lowBiomesProportion, positions);
        }

        /// <summary>
        /// Integer bisection on a share that can only fall as the altitude rises: it returns the
        /// lowest altitude in [minAlt, maxAlt] whose share at or above it is below idealProportion,
        /// or maxAlt if there is none. With shares of 0.6 at 100 and 0.38 at 101 and an ideal of
        /// 0.4, the result is 101. A NaN share never compares below the target, so the search then
        /// climbs to maxAlt.
        /// </summary>
        private int SearchIdealAltitude(int[][] heightMap, int minAlt, int maxAlt, float idealProportion, List<Vector2I> positions = null, int remainingTries = 100)
        {
            // Ranges of int width finish long before 100 halvings; if the limit were ever reached,
            // 0 would be returned.
            if (remainingTries == 0)
            {
                Debug.Log("Max tries reached");
                return 0;
            }

            if (minAlt == maxAlt)
            {
                return minAlt;
            }

            int middleAlt = (minAlt + (maxAlt - minAlt) / 2);
            float proportion = GetCellProportionAbove(middleAlt, heightMap, positions);

            if (proportion < idealProportion)
            {
                return SearchIdealAltitude(heightMap, minAlt, middleAlt, idealProportion, positions, remainingTries - 1);
            }
            else
            {
                return SearchIdealAltitude(heightMap, middleAlt + 1, maxAlt, idealProportion, positions, remainingTries - 1);
            }
        }

        /// <summary>
        /// Samples the noise once per position, finds a threshold in 0..1 at or above which about 1
        /// - idealProportion of the values lie, and splits the positions there, so about
        /// idealProportion of them fall below it. With idealProportion 0.3 over 100 cells, about 30
        /// land in belowPositions. An empty list yields two empty lists and a threshold near 1.
        /// </summary>
        private float GetIdealNoiseThreshold(NoiseParameters noiseParameters, float idealProportion, List<Vector2I> positions, out List<Vector2I> belowPositions, out List<Vector2I> abovePositions)
        {
            float[] noiseMap = new float[positions.Count];

            for (int i = 0; i < noiseMap.Length; ++i)
            {
                noiseMap[i] = FractalBrownianMotion(positions[i].x, positions[i].y, noiseParameters);
            }

            float threshold = SearchIdealThreshold(noiseMap, 0, 1, 1 - idealProportion);

            belowPositions = new List<Vector2I>();
            abovePositions = new List<Vector2I>();

            for (int i = 0; i < positions.Count; ++i)
            {
                (noiseMap[i] < threshold ? belowPositions : abovePositions).Add(positions[i]);
            }

            return threshold;
        }

        private float GetCellProportionAbove(float threshold, float[] noiseMap)
        {
            int cellsIncluded = 0;
            foreach (float noiseValue in noiseMap)
            {
                if (noiseValue >= threshold)
                {
                    ++cellsIncluded;
                }
            }

            return (float)cellsIncluded / noiseMap.Length;
        }

        /// <summary>
        /// Float bisection that stops once the interval is narrower than 0.0001, after about 14
        /// halvings of 0..1, and returns the lower end. A share at or above the target moves the
        /// search up, so the result sits where the share at or above it is about to drop below the
        /// target.
        /// </summary>
        private float SearchIdealThreshold(float[] noiseMap, float minValue, float maxValue, float idealProportion, float minDiffToContinueSearch = 0.0001f, int remainingTries = 100)
        {
            if (remainingTries == 0)
            {
                return 0f;
            }

            if (maxValue - minValue < minDiffToContinueSearch)
            {
                return minValue;
            }

            float middleValue = minValue + (maxValue - minValue) / 2;
            float proportion = GetCellProportionAbove(middleValue, noiseMap);

            if (proportion < idealProportion)
            {
                return SearchIdealThreshold(noiseMap, minValue, middleValue, idealProportion, minDiffToContinueSearch, remainingTries - 1);
            }
            else
            {
                return SearchIdealThreshold(noiseMap, middleValue, maxValue, idealProportion, minDiffToContinueSearch, remainingTries - 1);
            }
        }

        /// <summary>
        /// Scores each land cell by a step count to water and returns the highest-scoring one, the
        /// first found on ties, or (0, 0) when no cell scores above 0. A land cell counts one more
        /// than the smaller of its top and left scores, cells on the first row or column start at
        /// 1, and each water cell pushes smaller counts back into earlier cells through
        /// PropagateWaterDist.
        /// </summary>
        private Vector2I CenterestPosition(int[][] heightMap)
        {
            int[][] waterDistMap = new int[heightMap.Length][];

            for (int i = 0; i < heightMap.Length; ++i)
            {
                waterDistMap[i] = new int[heightMap.Length];
                for (int j = 0; j < heightMap.Length; ++j)
                {
                    if (heightMap[i][j] < 0)
                    {
                        waterDistMap[i][j] = 0;
                        PropagateWaterDist(i, j, heightMap, waterDistMap);
                    }
                    else
                    {
                        if (i == 0 || j == 0)
                        {
                            waterDistMap[i][j] = 1;
                        }
                        else
                        {
                            waterDistMap[i][j] = Mathf.Min(waterDistMap[i - 1][j], waterDistMap[i][j - 1]) + 1;
                        }
                    }
                }
            }

            Vector2I highestPos = new Vector2I(0, 0);
            int maxScore = 0;

            for (int i = 0; i < heightMap.Length; ++i)
            {
                for (int j = 0; j < heightMap.Length; ++j)
                {
                    if (waterDistMap[i][j] > maxScore)
                    {
                        maxScore = waterDistMap[i][j];
                        highestPos = new Vector2I(i, j);
                    }
                }
            }

            return highestPos;
        }

        /// <summary>
        /// Moves only toward i-1 and j-1, the cells already filled, lowering any that would be
        /// closer to water through this cell and continuing from them; it stops when no neighbour
        /// improves.
        /// </summary>
        private void PropagateWaterDist(int i, int j, int[][] heightMap, int[][] waterDistMap)
        {
            if (i > 0 && waterDistMap[i - 1][j] > waterDistMap[i][j] + 1)
            {
                waterDistMap[i - 1][j] = waterDistMap[i][j] + 1;
                PropagateWaterDist(i - 1, j, heightMap, waterDistMap);
            }

            if (j > 0 && waterDistMap[i][j - 1] > waterDistMap[i][j] + 1)
            {
                waterDistMap[i][j - 1] = waterDistMap[i][j] + 1;
                PropagateWaterDist(i, j - 1, heightMap, waterDistMap);
            }
        }

        /// <summary>
        /// Explores two branches from basePos, one stepping in y and one in x, then picks one:
        /// equal lengths are chosen at random; if the longer reaches idealLength the shorter is
        /// taken, otherwise the longer. With an ideal of 20, lengths 12 and 25 give 12, and lengths
        /// 8 and 15 give 15.
        /// </summary>
        private List<Vector2I> FindBestRiverPath(Vector2I basePos, int[][] heightMap, int addToI, int idealLength)
        {
            List<Vector2I> fromBottomLeft = FindBestRiverPath(basePos, new Vector2I(0, 1), heightMap, addToI, idealLength);
            List<Vector2I> fromTopRight = FindBestRiverPath(basePos, new Vector2I(1, 0), heightMap, addToI, idealLength);

            if (fromBottomLeft.Count == fromTopRight.Count)
            {
                return (Random.Range(0, 2) == 0) ? fromBottomLeft : fromTopRight;
            }

            int maxCount = Mathf.Max(fromBottomLeft.Count, fromTopRight.Count);
            if (maxCount >= idealLength)
            {
                return fromBottomLeft.Count < fromTopRight.Count ? fromBottomLeft : fromTopRight;
            }
            else
            {
                return fromBottomLeft.Count > fromTopRight.Count ? fromBottomLeft : fromTopRight;
            }
        }

        /// <summary>
        /// Walks up to RIVER_SECTION_LENGTH cells along dir, starting addToI steps from basePos. It
        /// stops before a cell that is underwater and after a cell whose lowest neighbour is
        /// underwater; a full section hands its last cell to the two-branch search with addToI 1,
        /// so that cell is not added twice. From (10, 10) with dir (0, 1), the walk covers (10, 10)
        /// to (10, 13), then branches from (10, 14) and (11, 13).
        /// </summary>
        private List<Vector2I> FindBestRiverPath(Vector2I basePos, Vector2I dir, int[][] heightMap, int addToI, int idealLength)
        {
            List<Vector2I> path = new List<Vector2I>();
            Vector2I pos = new Vector2I();
            for (int i = 0; i < RIVER_SECTION_LENGTH; ++i)
            {
                pos = basePos + dir * (i + addToI);

                if (heightMap[pos.x][pos.y] < 0)
                {
                    return path;
                }
                else
                {
                    path.Add(pos);
                }

                // The lowest neighbour is found from cell altitudes, which equal the shifted
                // heightMap values after ApplyHeightMapAndAddTerrain.
                Vector2I lowest = GetLowestNeighbour(pos);
                if (heightMap[lowest.x][lowest.y] < 0)
                {
                    return path;
                }
            }

            path.AddRange(FindBestRiverPath(pos, heightMap, 1, idealLength));

            return path;
        }

        /// <summary>
        /// Applies the same per-cell steps as SetRiver to each path cell in order, without
        /// following neighbours; river water placed on earlier path cells is already seen by the
        /// water checks of later cells.
        /// </summary>
        private void CreateRiver(List<Vector2I> path)
        {
            foreach (Vector2I position in path)
            {
                GenerateTerrainAndBiome(position, riverBiome);

                List<MapEntity> usedEntities = levelMap.EntitiesByPos[position.x][position.y];
                for (int i = 0; i < usedEntities.Count; ++i)
                {
                    if (usedEntities[i].GetComponent<Jalmeria.Map.Terrain>() == null)
                    {
                        levelMap.RemoveEntity(usedEntities[i], true);
                        --i;
                    }
                }

                Vector2I lowestNeighbour = GetLowestNeighbour(position, true, -riverBankMinHeight);
                int waterAltitude = MapUtility.GetWaterAltitude(lowestNeighbour, levelMap);

                if (waterAltitude == levelMap.GetCell(lowestNeighbour).Altitude)
                {
                    waterAltitude -= riverBankMinHeight;
                }

                int wantedCellAltitude = levelMap.GetCell(position).Altitude + MAX_TRIES;

                if (wantedCellAltitude > waterAltitude)
                {
                    levelMap.GetCell(position).Altitude = Mathf.Max(0, waterAltitude) - MAX_TRIES;
                }

                const int waterHeight = MAX_TRIES;
                SetWaterHeight(waterHeight, position);

                Vector2I neighbour = GetLowestSouthernNeighbour(position);
                int neighbourWaterHeight = MapUtility.GetWaterHeight(neighbour, levelMap);

                // This check only adjusts the bed to meet downstream water; the path, not the
                // check, decides where the river goes.
                if (neighbourWaterHeight > 0)
                {
                    int neighbourHeight = neighbourWaterHeight + levelMap.GetCell(neighbour).Altitude;

                    if (wantedCellAltitude < neighbourHeight)
                    {
                        levelMap.GetCell(position).Altitude = neighbourHeight - waterHeight;
                    }
                }
            }
        }
    }
}
