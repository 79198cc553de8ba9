/*
 * Builds every prefab the map needs and registers each under its name in MapEntities: the level
 * map and cell, an on-map entity for each item, terrains, soils, water, plants, rocks, crates,
 * rafts, fish, critters, then the generator and its biomes. Each entity goes through Entity<T>,
 * which creates the prefab, gives it a physics model and runs a setup callback. Order matters
 * because later steps look up earlier ones by name: items' map entities come first so OnMap can
 * find them, and the generator comes last since its biomes name nearly everything. The shared
 * graphics field is set before any entity is made. Short "name value" strings are parsed into
 * harvest products and spawn data by the helpers at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jalmeria.Item.Tool;
using Jalmeria.Map;
using Jalmeria.Map.Animation;
using Jalmeria.Map.Graphics;
using Jalmeria.Map.Physics;
using Jalmeria.Map.Plant;
using Jalmeria.Map.Renderer;
using Jalmeria.ProcGen;
using Jalmeria.Recipe;
using UnityEngine;
using Part = Jalmeria.Map.Physics.Physics.FloorPartEnum;

namespace Jalmeria.Example
{
    /// <summary>
    /// The map's content: the level map and its cells, the map generator with its biomes, and the
    /// entities that lie on the map (terrains, soil layers, water, plants, rocks, items, crates,
    /// rafts, fish). Every entity takes one cell unless said otherwise; every sprite is blank.
    /// </summary>
    public static partial class Content
    {
        public static LevelMap LevelMapPrefab;
        public static MapCell MapCellPrefab;
        /// <summary>
        /// Built last in BuildMap; its biome fields are filled by reflection from a table of field
        /// names.
        /// </summary>
        public static MapGenerator MapGenerator;
        public static ProportionDatas ProportionDatas;
        public static WaterRenderer WaterEntity;
        public static FloatingCrate FloatingCratePrefab;
        /// <summary>
        /// Contents list for crates, filled from a product string like the other lists.
        /// </summary>
        public static CrateContentList CrateContents;
        public static FishZone FishZonePrefab;
        public static Fish FishPrefab;
        /// <summary>
        /// Both raft prefabs share one empty-raft entity, which they point to as their emptied
        /// form.
        /// </summary>
        public static RaftRenderer Raft2SpotsPrefab;
        public static RaftRenderer Raft3SpotsPrefab;
        public static MapEntity SkeletonEntity;
        public static MapEntity Rubble1x1;
        public static MapEntity Rubble2x2;
        /// <summary>
        /// A single critter, a lizard allowed only on the two bedrock terrains.
        /// </summary>
        public static CrittersManager.CritterData[] Critters;

        /// <summary>Every map entity prefab by name, items lying on the map included.</summary>
        public static Dictionary<string, MapEntity> MapEntities;

        /// <summary>
        /// One graphics prefab with a single blank skin, created at the start of BuildMap and
        /// shared by Simple, terrains, soils, water waves, waterfalls and grass, so it must exist
        /// before the first Entity call.
        /// </summary>
        private static SimpleRendererGraphics graphics;

        /// <summary>Builds the map's prefabs; called after <see cref="Build"/>, whose items it uses.</summary>
        public static void BuildMap()
        {
            // Recreated on each call, so a second BuildMap starts with an empty lookup; Entity<T>
            // assigns by name, so a repeated name keeps only the last prefab.
            MapEntities = new Dictionary<string, MapEntity>();
            // One Blank sprite gives exactly one skin, which the water setup below reads as skin
            // 0.
            graphics = Graphics<SimpleRendererGraphics>("Graphics", Blank);

            // The four points make a diamond 88 units wide and 44 high centred on the cell.
            MapCellPrefab = Scenes.Prefab<MapCell>("Map Cell", c => c.gameObject.AddComponent<PolygonCollider2D>().points = new[]
            {
                new Vector2(-44, 0), new Vector2(0, 22), new Vector2(44, 0), new Vector2(0, -22),
            });
            LevelMapPrefab = Scenes.Prefab<LevelMap>("Level Map", m =>
            {
                // The Cells and Entities containers are only created as children here, not stored
                // in fields.
                Child(m, "Cells");
                Child(m, "Entities");
                m.movingElementsTransform = Child(m, "Moving Elements");
                m.seaBlocksContainer = Child(m, "Sea Blocks");
                m.seaBlockPrefab = Scenes.Prefab<SpriteRenderer>("Sea Block", s => s.sprite = Blank);
                // Uses the cell prefab built just above, so that prefab has to be made first.
                m.emptyCellPrefab = MapCellPrefab.gameObject;
                m.climate = m.gameObject.AddComponent<Climate>();
                // Four seasons, starting on days 0, 4, 8 and 12.
                m.climate.seasonStartDays = new[] { 0, 4, 8, 12 };
                m.calendar = m.gameObject.AddComponent<Calendar>();
                // The calendar keeps a reference back to the map that owns it.
                m.calendar.levelMap = m;
            });

            // Needs Items from Build; each item gets a map entity of the same name, on floor 1 at
            // ground level, and these names share MapEntities with every other entity.
            foreach (Item.Item item in Items.Values)
            {
                item.mapEntity = Entity<MapEntity>(item.name, 1, Part.Ground, go =>
                {
                    ItemOnMap onMap = go.AddComponent<ItemOnMap>();
                    onMap.item = item;
                    onMap.quantity = 1;
                    Simple(go);
                    // Only items that carry a Tool component get a use counter on the map.
                    if (item.GetComponent<Tool>() != null)
                    {
                        ToolInstance tool = go.AddComponent<ToolInstance>();
                        // A tool on the map starts with 20 of 20 uses.
                        tool.maxUses = tool.remainingUses = 20;
                    }
                });
            }

            // Granite Bedrock is first in the list, so it is registered before the veins, which
            // look it up as their mined-out form.
            foreach (string name in new[] { "Granite Bedrock", "Shale Bedrock", "Cassiterite Vein", "Malachite Vein", "Magnetite Vein" })
            {
                // Floor -1 places the terrain below the surface floors used by the other entities.
                Entity<MapEntity>(name, -1, Part.Center, go =>
                {
                    Terrain terrain = go.AddComponent<Terrain>();
                    // The renderer is read back from the object rather than added, and linked both
                    // ways with the terrain.
                    terrain.terrainRenderer = go.GetComponent<TerrainRenderer>();
                    terrain.terrainRenderer.terrain = terrain;
                    terrain.terrainRenderer.skins = Sprites(2);
                    terrain.terrainRenderer.transitionSprites = Sprites(4);
                    terrain.terrainRenderer.snowLayerGraphics = graphics;
                    if (name.EndsWith("Vein"))
                    {
                        OreVein vein = go.AddComponent<OreVein>();
                        // The item name is the vein's name with Vein changed to Ore, so
                        // "Cassiterite Vein" needs an item called "Cassiterite Ore" or the lookup
                        // throws.
                        vein.oreItem = OnMap(name.Replace("Vein", "Ore"));
                        // A vein worked out turns into plain granite bedrock; it holds 30 units of
                        // ore.
                        vein.withoutOreEquivalentPrefab = MapEntities["Granite Bedrock"].GetComponent<Terrain>();
                        vein.remainingAmount = 30;
                    }
                });
            }

            (string name, float fertility, string products)[] soils =
            {
                ("Fertile Soil", 2, "Soil 1"), ("Mud", 1, "Soil 1"), ("Sand", 0, ""), ("Clay Layer", 0, "Clay 2"),
            };
            // Part 0 gives these layers no physical space. Sand has an empty product string, so
            // Products returns an empty array for it.
            foreach ((string name, float fertility, string products) in soils)
            {
                Entity<MapEntity>(name, 0, 0, go =>
                {
                    SoilLayer soil = go.AddComponent<SoilLayer>();
                    soil.fertility = fertility;
                    // Only Fertile Soil (2) and Mud (1) are fertilizable; Sand and the clay layer
                    // have fertility 0.
                    soil.fertilizable = fertility > 0;
                    // Harvest creates the Harvestable here, since the object has none yet.
                    soil.harvestable = Harvest(go, "Farming", 2, products);
                    soil.soilLayerRenderer = go.GetComponent<SoilLayerRenderer>();
                    soil.soilLayerRenderer.soilLayer = soil;
                    soil.soilLayerRenderer.graphics = soil.soilLayerRenderer.snowLayerGraphics = graphics;
                });
            }

            // The prefab is built as a MapEntity; only its WaterRenderer is kept in the field, and
            // the generator reaches the entity through it.
            WaterEntity = Entity<MapEntity>("Water", 0, Part.Center, go =>
            {
                WaterRenderer water = go.AddComponent<WaterRenderer>();
                water.oneBlockSprites = water.twoBlocksBottomSprites = Sprites(2);
                water.greatHeightTopSprite = Blank;
                water.iceSprites = Sprites(1);
                // Through reflection, every public WaterRenderer field of type GameObject,
                // presumably the wave objects, is set to the shared graphics' single skin.
                foreach (FieldInfo wave in typeof(WaterRenderer).GetFields().Where(f => f.FieldType == typeof(GameObject)))
                {
                    wave.SetValue(water, graphics.GetSkin(0));
                }
            }).GetComponent<WaterRenderer>();
            // The order NW then NE is what the generator relies on when it reads index 0 and index
            // 1.
            GameObject[] waterfalls = new[] { WaterfallRenderer.WaterfallOrientation.NW, WaterfallRenderer.WaterfallOrientation.NE }
                .Select(o => Entity<MapEntity>((o == WaterfallRenderer.WaterfallOrientation.NW ? "North-West" : "North-East") + " Waterfall", 0, 0, go =>
                {
                    WaterfallRenderer waterfall = go.AddComponent<WaterfallRenderer>();
                    waterfall.orientation = o;
                    // Ten vertical slots, all pointing to the same shared graphics.
                    waterfall.verticalGraphics = Enumerable.Repeat(graphics, 10).ToArray();
                    waterfall.bigFoamGraphics = waterfall.smallFoamGraphics = waterfall.edgeGraphics = waterfall.chopGraphics = graphics;
                }).gameObject).ToArray();

            // Three grass graphics entries, indexes 0 to 2, each using the shared graphics for
            // both the normal and the snowy look.
            Entity<MapEntity>("Grass", 1, Part.Ground, go => go.AddComponent<GrassRenderer>().graphicsByFertility = Enumerable.Range(0, 3)
                .Select(i => new GrassRenderer.GrassGraphics { graphics = graphics, snowyGraphics = graphics }).ToArray());

            (string name, string skill, int time, string products)[] harvestables =
            {
                ("Granite Rock", "Mining", 3, "Granite Stone 2"), ("Shale Rock", "Mining", 3, "Shale Stone 2"),
                ("Reeds", "Farming", 1, "Reed Fiber 2"),
            };
            // Rocks and reeds are one-cell entities that can be harvested with the given skill,
            // time and products.
            foreach ((string name, string skill, int time, string products) in harvestables)
            {
                Entity<MapEntity>(name, 1, Part.Center, go =>
                {
                    Simple(go);
                    Harvest(go, skill, time, products);
                });
            }

            // Plants; a row with a next form grows into it after the given days.
            (string name, string species, string skill, int time, string products, string next, int days)[] plants =
            {
                ("Oak Tree", "Oaks", "Woodcutting", 4, "Oak Log 3, Oak Seeds 1", null, 0),
                ("Oak Sapling", "Oaks", "Woodcutting", 1, "Oak Log 1", "Oak Tree", 16),
                ("Pine Tree", "Pines", "Woodcutting", 4, "Pine Log 3", null, 0),
                ("Pine Sapling", "Pines", "Woodcutting", 1, "Pine Log 1", "Pine Tree", 16),
                ("Berry Bush", "Berry Bushes", "Farming", 1, "Berries 3, Berry Bush Seeds 1", null, 0),
                ("Bare Berry Bush", "Berry Bushes", "Farming", 1, "", "Berry Bush", 6),
                ("Berry Bush Sprout", "Berry Bushes", "Farming", 1, "", "Berry Bush", 4),
                ("Wild Wheat", "Wheat Plants", "Farming", 2, "Wheat 2, Wheat Seeds 1", null, 0),
                ("Young Wheat", "Wheat Plants", "Farming", 1, "", "Wild Wheat", 4),
            };
            // One PlantSpecies prefab per distinct species name, four in all: Oaks, Pines, Berry
            // Bushes and Wheat Plants.
            Dictionary<string, PlantSpecies> species = plants.Select(p => p.species).Distinct()
                .ToDictionary(s => s, s => Scenes.Prefab<PlantSpecies>(s));
            // The row's species is read as kind; its next form and day count are used in the pass
            // below.
            foreach ((string name, string kind, string skill, int time, string products, _, _) in plants)
            {
                Entity<MapEntity>(name, 1, Part.Center, go =>
                {
                    Simple(go);
                    Harvest(go, skill, time, products);
                    Plant plant = go.AddComponent<Plant>();
                    plant.species = species[kind];
                    plant.alive = true;
                    plant.requiredFertility = 1;
                    // Only Oak Tree and Pine Tree end in "Tree"; Berry Bush does not.
                    plant.bigTree = name.EndsWith("Tree");
                });
            }
            // Runs after every plant is registered, so a row can name any later row as its next
            // form. For example, Oak Sapling gets a ChangingWithTime that turns it into Oak Tree
            // after 16.
            foreach ((string name, _, _, _, _, string next, int days) in plants.Where(p => p.next != null))
            {
                ChangingWithTime growth = MapEntities[name].gameObject.AddComponent<ChangingWithTime>();
                growth.replacementEntity = MapEntities[next];
                growth.delayAmount = days;
            }
            // Both full-grown trees can fall, block wind, and scatter their own saplings.
            foreach (string tree in new[] { "Oak", "Pine" })
            {
                GameObject go = MapEntities[tree + " Tree"].gameObject;
                go.AddComponent<Fallable>();
                // One blocked-floor mask, a 1 by 2 array set entirely to true.
                go.AddComponent<Map.Wind.InteractingWithWind>().blockedFloors = new[] { new BoolArrayArray(1, 2, true) };
                EntitySpawner spawner = go.AddComponent<EntitySpawner>();
                spawner.spawn = MapEntities[tree + " Sapling"];
                spawner.radius = 2;
                // Within a radius of 2 cells, at an amount of 0.03, throughout spring.
                spawner.amount = 0.03f;
                spawner.spawnPeriod = Period(Climate.Season.SPRING);
            }
            // Harvesting a Berry Bush leaves a Bare Berry Bush, and so does the arrival of winter;
            // the bare bush grows back after 6 through its ChangingWithTime.
            MapEntity berryBush = MapEntities["Berry Bush"];
            berryBush.GetComponent<Harvestable>().entityAfterExtraction = MapEntities["Bare Berry Bush"];
            ChangingInPeriod winter = berryBush.gameObject.AddComponent<ChangingInPeriod>();
            winter.yearPeriod = Period(Climate.Season.WINTER);
            winter.replacementEntity = MapEntities["Bare Berry Bush"];

            // Entity takes a floor number and a FloorPartEnum, so the animal layer floor and the
            // small-fish part are passed through casts.
            FishPrefab = Entity<MapEntity>("Fish Shoal", (int)Physics.FloorEnum.AnimalLayer, (Part)Physics.AnimalLayerEnum.SmallFish, go =>
            {
                FishRenderer renderer = go.AddComponent<FishRenderer>();
                renderer.moving = true;
                // All four directions share one graphics prefab with three blank skins.
                renderer.nwGraphics = renderer.neGraphics = renderer.swGraphics = renderer.seGraphics = Graphics<SimpleRendererGraphics>("Fish Shoal Graphics", Blank, Blank, Blank);
                // Adds a Fish as the water mover, moving at speed 0.5 and updating this renderer.
                Fish fish = Moving<Fish>(go, renderer, 0.5f);
                fish.fishRenderer = renderer;
                renderer.movingOnWater = fish;
                // The shoal starts full, with 3 of 3 fish.
                fish.maxFishCount = fish.currentFishCount = 3;
                fish.maxDistFromCenter = 2;
                fish.minWaterHeight = 10;
                fish.goOnStart = true;
            }).GetComponent<Fish>();
            // Here the prefab's own type is FishZone, so GetComponent finds the component
            // Scenes.Prefab created. FishPrefab has to exist before this.
            FishZonePrefab = Entity<FishZone>("Fishing Spot", 0, 0, go =>
            {
                FishZone zone = go.GetComponent<FishZone>();
                zone.fishEntityPrefab = FishPrefab;
                // Fishing yields the map entity of the item named Fish.
                zone.fishedItem = OnMap("Fish");
            });

            Entity<MapEntity>("Crate", 1, Part.Center, go =>
            {
                Simple(go);
                // Recycling the crate with Crafting takes 1 hour and gives back 1 Pine Log.
                Crate crate = Recycle<Crate>(go, "Crafting", 1, "Pine Log 1");
                crate.surpriseContent = true;
                crate.surpriseProducts = Products("Berries 2, Stone Knife 1");
            });
            // Unlike the plain crate, this one gets a moving SimpleRenderer that the water mover
            // updates, at speed 1.
            FloatingCratePrefab = Entity<MapEntity>("Floating Crate", 1, Part.Center, go =>
            {
                Recycle<FloatingCrate>(go, "Crafting", 1, "Pine Log 1").surpriseContent = true;
                Moving<MovingOnWater>(go, Simple(go, true), 1f);
            }).GetComponent<FloatingCrate>();
            CrateContents = Scenes.Prefab<CrateContentList>("Crate Contents", l => l.contents = Products("Berries 3, Fish 2, Oak Seeds 2, Wheat Seeds 2, Stone Axe 1, Stone Pickaxe 1"));

            // Both raft prefabs use this as their empty form; recycling it with Construction gives
            // back 3 Pine Logs and 2 Reed Fiber.
            MapEntity emptyRaft = Entity<MapEntity>("Empty Raft", 1, Part.Center, go =>
            {
                Simple(go);
                go.AddComponent<RecyclableRaft>();
                Recycle<Recyclable>(go, "Construction", 2, "Pine Log 3, Reed Fiber 2");
            });
            Raft2SpotsPrefab = Raft("Raft for Two", 2, emptyRaft);
            Raft3SpotsPrefab = Raft("Raft for Three", 3, emptyRaft);

            SkeletonEntity = Entity<MapEntity>("Skeleton", 1, Part.Center, go => Simple(go));
            Rubble1x1 = Entity<MapEntity>("Rubble", 1, Part.Center, Rubble);
            // Size 2 gives a 2 by 2 physics model with all four cells filled at the Center part.
            Rubble2x2 = Entity<MapEntity>("Large Rubble", 1, Part.Center, Rubble, 2);
            Critters = new[]
            {
                new CrittersManager.CritterData
                {
                    // Part 0 gives the lizard no physical space, so it blocks nothing. Its valid
                    // terrains are identified by each bedrock prefab's PrefabIdentifier.
                    mapEntityPrefab = Entity<MapEntity>("Lizard", 1, 0, go => Simple(go)),
                    validTerrains = new[] { "Granite Bedrock", "Shale Bedrock" }.Select(t => MapEntities[t].GetComponent<Save.PrefabIdentifier>()).ToArray(),
                    appearanceMinDelay = 10,
                    appearanceMaxDelay = 30,
                },
            };

            // Each ProportionData is low extreme, ideal and high extreme. Every ideal here matches
            // the generator's corresponding proportion set below, for example swamp 0.35.
            ProportionDatas = Scenes.Prefab<ProportionDatas>("Proportions", p =>
            {
                p.lowBiomes = Proportion(0.2f, 0.3f, 0.4f);
                p.swamp = Proportion(0.2f, 0.35f, 0.5f);
                p.clay = Proportion(0.1f, 0.3f, 0.5f);
                p.vegetal = Proportion(0.5f, 0.7f, 0.85f);
                p.grassland = Proportion(0.2f, 0.4f, 0.6f);
                p.forestBorder = Proportion(0.2f, 0.3f, 0.4f);
            });
            MapGenerator = Scenes.Prefab<MapGenerator>("Map Generator", g =>
            {
                // Each noise is defined by its octaves, persistence and smooth value.
                g.altitudeNoise = Noise(4, 0.5f, 0.08f);
                g.terrainNoise = Noise(3, 0.5f, 0.15f);
                g.oreNoise = Noise(2, 0.5f, 0.2f);
                g.vegetalNoise = Noise(3, 0.5f, 0.12f);
                g.clayNoise = Noise(2, 0.5f, 0.2f);
                g.grasslandNoise = Noise(3, 0.5f, 0.12f);
                g.emergedCellsProportion = 0.2f;
                g.lowBiomesProportion = 0.3f;
                g.swampProportion = 0.35f;
                g.clayProportion = 0.3f;
                g.vegetalProportion = 0.7f;
                g.grasslandProportion = 0.4f;
                g.forestBorderProportion = 0.3f;
                g.shaleProportion = 0.4f;
                g.oreProportion = 0.3f;
                g.cassiteriteProportion = 0.34f;
                g.malachiteProportion = 0.5f;
                // Terrain prefabs are looked up by name, so they must have been registered by the
                // loops above.
                g.graniteTerrainPrefab = MapEntities["Granite Bedrock"];
                g.shaleTerrainPrefab = MapEntities["Shale Bedrock"];
                g.cassiteriteTerrainPrefab = MapEntities["Cassiterite Vein"];
                g.malachiteTerrainPrefab = MapEntities["Malachite Vein"];
                g.magnetiteTerrainPrefab = MapEntities["Magnetite Vein"];
                g.waterPrefab = WaterEntity.GetComponent<MapEntity>();
                g.nwWaterfallPrefab = waterfalls[0];
                g.neWaterfallPrefab = waterfalls[1];
                // At most 2 crates are placed on a generated map.
                g.quantityLimitedEntitiesData = new[] { new MapGenerator.QuantityLimitedEntityData { mapEntityPrefab = MapEntities["Crate"], maxAmount = 2 } };

                // Biomes: field, name, soil layers from the top, then ground covers and main
                // elements with their cumulative probabilities.
                (string field, string name, string soil, string ground, string main)[] biomes =
                {
                    ("deepWaterBiome", "Deep Water", "", "", "Fishing Spot 0.02"),
                    ("mediumWaterBiome", "Medium Water", "", "", "Fishing Spot 0.04"),
                    ("shallowWaterBiome", "Shallow Water", "Sand", "", "Fishing Spot 0.02"),
                    ("extremelyShallowWaterBiome", "Extremely Shallow Water", "Sand", "", ""),
                    ("beachBiome", "Beach", "Sand", "", "Crate 0.03"),
                    ("swampBiome", "Swamp", "Mud", "Grass 0.5", "Reeds 0.3, Berry Bush 0.35"),
                    ("clayBiome", "Clay Pit", "Mud", "", "Clay Layer 0.5, Reeds 0.7"),
                    ("grasslandBiome", "Grassland", "Fertile Soil", "Grass 0.8", "Berry Bush 0.05, Wild Wheat 0.12, Oak Tree 0.17"),
                    ("forestBiome", "Forest", "Fertile Soil", "Grass 0.5", "Oak Tree 0.35, Pine Tree 0.6, Berry Bush 0.65"),
                    ("forestBorderBiome", "Forest Border", "Fertile Soil", "Grass 0.7", "Oak Tree 0.2, Pine Tree 0.3, Berry Bush 0.35"),
                    ("graniteRockBiome", "Granite Rocks", "", "", "Granite Rock 0.3"),
                    ("shaleRockBiome", "Shale Rocks", "", "", "Shale Rock 0.3"),
                    ("malachiteBiome", "Malachite Deposit", "", "", "Granite Rock 0.1"),
                    ("magnetiteBiome", "Magnetite Deposit", "", "", "Granite Rock 0.1"),
                    ("cassiteriteBiome", "Cassiterite Deposit", "", "", "Granite Rock 0.1"),
                    ("riverBiome", "River", "Sand", "", ""),
                };
                // GetField returns null when the field string is not a public field of
                // MapGenerator, and SetValue then throws; the strings must match the generator's
                // field names exactly.
                foreach ((string field, string name, string soil, string ground, string main) in biomes)
                {
                    typeof(MapGenerator).GetField(field).SetValue(g, Scenes.Prefab<Biome>(name, b =>
                    {
                        // Soil layers are separated by ", "; an empty string gives no layers, as
                        // in the water and rock biomes.
                        b.soilLayers = soil.Split(", ", StringSplitOptions.RemoveEmptyEntries).Select(s => MapEntities[s].GetComponent<SoilLayer>()).ToArray();
                        // Values are cumulative. In Forest, Oak 0.35, Pine 0.6 and Berry Bush 0.65
                        // leave shares of 0.35, 0.25 and 0.05, with 0.35 for nothing.
                        b.groundCovers = Spawns(ground);
                        b.mainElement = Spawns(main);
                    }));
                }
            });
        }

        /// <summary>A map entity prefab: its physics model fills, on each of its size x size cells, the part of its floor.</summary>
        private static T Entity<T>(string name, int floor, Part part, Action<GameObject> set, int size = 1) where T : MapEntity
        {
            // Inside the prefab callback, firstFloor and a size by size physics model are set
            // before the caller's setup, so the setup can rely on them. The name is registered in
            // MapEntities only after the prefab exists, so the setup cannot look up its own
            // entity.
            T entity = Scenes.Prefab<T>(name, e =>
            {
                e.firstFloor = floor;
                e.physicsModel = e.gameObject.AddComponent<PhysicsModel>();
                e.physicsModel.Init(size, size);
                for (int i = 0; i < size * size; i++)
                {
                    // Index i walks the cells row by row. For size 2, i = 0..3 gives (0,0), (0,1),
                    // (1,0), (1,1). Part 0 leaves a cell with no spaces.
                    e.physicsModel.SetSpacesAt(i / size, i % size, part == 0 ? new PhysicalSpace[0] : new[] { new PhysicalSpace { part = part } });
                }
                set(e.gameObject);
            });
            // Item entities are registered here too, so a later entity with an item's name
            // replaces it in the lookup.
            MapEntities[name] = entity;
            return entity;
        }

        /// <summary>
        /// All simple renderers share the one blank graphics; moving is set for entities that move
        /// over water.
        /// </summary>
        private static SimpleRenderer Simple(GameObject go, bool moving = false)
        {
            SimpleRenderer renderer = go.AddComponent<SimpleRenderer>();
            renderer.graphics = graphics;
            renderer.moving = moving;
            // The details panels show it: the skins of a prefab lie under the inactive prefab root.
            renderer.specialPreviewSprite = Blank;
            return renderer;
        }

        private static T Moving<T>(GameObject go, MapEntityRenderer renderer, float speed) where T : MovingOnWater
        {
            // Speed is the caller's. The mover is always marked as over water, with a two-point
            // path of default positions.
            T moving = go.AddComponent<T>();
            moving.rendererToUpdate = renderer;
            moving.speed = speed;
            moving.overWater = true;
            moving.path = new Vector2I[2];
            return moving;
        }

        /// <summary>Graphics whose skins show the given sprites.</summary>
        private static T Graphics<T>(string name, params Sprite[] sprites) where T : SimpleRendererGraphics
        {
            // Adds one "Skin" child per sprite, in argument order; a call with no sprites gives
            // graphics with no skins.
            return Scenes.Prefab<T>(name, g =>
            {
                foreach (Sprite sprite in sprites)
                {
                    GameObject skin = new GameObject("Skin");
                    skin.transform.SetParent(g.transform, false);
                    skin.AddComponent<SpriteRenderer>().sprite = sprite;
                }
            });
        }

        /// <summary>A moving raft: its spots' skins have sprites of their own, which the renderer swaps for the villagers'.</summary>
        private static RaftRenderer Raft(string name, int spots, MapEntity emptyRaft)
        {
            return Entity<MapEntity>(name, 1, Part.Center, go =>
            {
                RaftRenderer raft = go.AddComponent<RaftRenderer>();
                raft.moving = true;
                raft.emptyRaftEntityPrefab = emptyRaft;
                // Each spot gets its own new Sprite made from Blank's texture and rect, with pivot
                // at zero.
                Sprite[] spotSprites = Enumerable.Range(0, spots).Select(i => Sprite.Create(Blank.texture, Blank.rect, Vector2.zero)).ToArray();
                // Blank comes first, so its skin is the first child and the spot skins follow in
                // order.
                RaftRendererGraphics raftGraphics = Graphics<RaftRendererGraphics>(name + " Graphics", spotSprites.Prepend(Blank).ToArray());
                // Inactive children are included; skipping the first renderer drops the Blank
                // skin. For "Raft for Three" that leaves 3 villager renderers out of 4 skins.
                raftGraphics.villagerSpriteRenderers = raftGraphics.GetComponentsInChildren<SpriteRenderer>(true).Skip(1).ToArray();
                raft.graphics = raftGraphics;
                // Rafts move at speed 2 and are marked skippable.
                Moving<MovingOnWater>(go, raft, 2f).skippable = true;
            }).GetComponent<RaftRenderer>();
        }

        /// <summary>
        /// Used as the setup for both rubble sizes. Recycling with Construction takes 1 hour and
        /// gives back 1 Granite Stone and 1 Oak Log.
        /// </summary>
        private static void Rubble(GameObject go)
        {
            Simple(go);
            Recycle<Recyclable>(go, "Construction", 1, "Granite Stone 1, Oak Log 1");
        }

        private static Harvestable Harvest(GameObject go, string skill, int time, string products)
        {
            // Reuses an existing Harvestable, so calling this twice on one object overwrites its
            // values instead of adding a second component.
            Harvestable harvestable = go.GetComponent<Harvestable>() ?? go.AddComponent<Harvestable>();
            // The skill name must be a key in Skills, or the lookup throws.
            harvestable.skillRequirement.skill = Skills[skill];
            harvestable.time = time;
            harvestable.products = Products(products);
            return harvestable;
        }

        private static T Recycle<T>(GameObject go, string skill, int time, string products) where T : Recyclable
        {
            T recyclable = go.AddComponent<T>();
            recyclable.skillRequirement.skill = Skills[skill];
            recyclable.time = time;
            recyclable.products = Products(products);
            return recyclable;
        }

        private static ItemOnMap OnMap(string item)
        {
            // Only works once the item loop in BuildMap has set the item's mapEntity; the name
            // must also exist in Items.
            return Items[item].mapEntity.GetComponent<ItemOnMap>();
        }

        /// <summary>"Oak Log 3, Oak Seeds 1": the items lying on the map, with their quantities.</summary>
        private static HarvestProduct[] Products(string list)
        {
            // "Oak Log 3, Oak Seeds 1" becomes Oak Log × 3 and Oak Seeds × 1.
            return Pairs(list).Select(p => new HarvestProduct { itemEntity = OnMap(p.name), quantity = int.Parse(p.value) }).ToArray();
        }

        /// <summary>"Grass 0.5": the entities, with their cumulative probabilities.</summary>
        private static Biome.MapEntitySpawnData[] Spawns(string list)
        {
            // Parsed with the invariant culture so that "0.35" reads the same under any locale.
            return Pairs(list).Select(p => new Biome.MapEntitySpawnData { mapEntity = MapEntities[p.name], probability = float.Parse(p.value, System.Globalization.CultureInfo.InvariantCulture) }).ToArray();
        }

        /// <summary>Splits "name value, name value".</summary>
        private static IEnumerable<(string name, string value)> Pairs(string list)
        {
            // Splits at the last space so names may hold spaces: "Berry Bush Seeds 1" gives
            // ("Berry Bush Seeds", "1"). An empty list gives no pairs; an entry with no space
            // makes Substring(0, -1) throw.
            return list.Split(", ", StringSplitOptions.RemoveEmptyEntries).Select(p => (p.Substring(0, p.LastIndexOf(' ')), p.Substring(p.LastIndexOf(' ') + 1)));
        }

        /// <summary>
        /// Count copies of the Blank sprite.
        /// </summary>
        private static Sprite[] Sprites(int count)
        {
            return Enumerable.Repeat(Blank, count).ToArray();
        }

        private static Transform Child(Component parent, string name)
        {
            Transform child = new GameObject(name).transform;
            // The child keeps its local position, so it sits at its parent's origin.
            child.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>The whole season.</summary>
        private static YearPeriod Period(Climate.Season season)
        {
            // The period starts and ends in the same season, with maxDayDelta 4.
            return new YearPeriod { minDaySeason = season, maxDaySeason = season, maxDayDelta = 4 };
        }

        private static NoiseParameters Noise(int octaves, float persistence, float smooth)
        {
            return new NoiseParameters { octaves = octaves, persistence = persistence, smooth = smooth };
        }

        private static ProportionDatas.ProportionData Proportion(float low, float ideal, float high)
        {
            return new ProportionDatas.ProportionData { lowExtreme = low, ideal = ideal, highExtreme = high };
        }
    }
}
