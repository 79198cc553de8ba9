using Jalmeria.Storm;
using Jalmeria.Tips;
using Jalmeria.UI;
using Jalmeria.Village.Manager;
using UnityEngine;

namespace Jalmeria.Example
{
    /// <summary>
    /// The end of the turn: the journal's tips, one of each kind with its condition, and the
    /// night's values that the level scene holds.
    /// </summary>
    public static partial class Content
    {
        public static LifeLowTip LifeLowTip;
        public static StormComingTip StormComingTip;
        public static SeasonComingTip WinterComingTip;
        public static NoHouseTip NoHouseTip;
        public static RaftNotRecycledTip RaftNotRecycledTip;
        public static NoToolTip NoAxeTip;
        public static BuildingNotBuiltTip BuildingNotBuiltTip;
        public static NoSoilAddedTip NoSoilAddedTip;
        public static NoSeedPlantedTip NoSeedPlantedTip;

        /// <summary>Seconds into the night when a planned storm strikes: the night waits while it plays.</summary>
        public const float StormStartTime = 2f;

        static partial void BuildTips()
        {
            LifeLowTip = Tip<LifeLowTip>("Life Low Tip", 5, 10);
            StormComingTip = Tip<StormComingTip>("Storm Coming Tip", 4, 5, t => t.expectedStormTypes = new AbstractStorm[] { Storm, Tornado });
            WinterComingTip = Tip<SeasonComingTip>("Winter Coming Tip", 4, 2, t => t.season = Climate.Season.WINTER);
            NoHouseTip = Tip<NoHouseTip>("No House Tip", 3, 3);
            RaftNotRecycledTip = Tip<RaftNotRecycledTip>("Raft Not Recycled Tip", 2, 2);
            NoAxeTip = Tip<NoToolTip>("No Axe Tip", 2, 2, t => t.toolCategory = ToolCategories["Axe"]);
            BuildingNotBuiltTip = Tip<BuildingNotBuiltTip>("Warehouse Not Built Tip", 1, 2, t => t.buildingPrefab = Buildings["Warehouse"]);
            NoSoilAddedTip = Tip<NoSoilAddedTip>("No Soil Added Tip", 1, 2);
            NoSeedPlantedTip = Tip<NoSeedPlantedTip>("No Seed Planted Tip", 1, 2);
            Tips = new AbstractTip[]
            {
                LifeLowTip, StormComingTip, WinterComingTip, NoHouseTip, RaftNotRecycledTip, NoAxeTip, BuildingNotBuiltTip,
                NoSoilAddedTip, NoSeedPlantedTip,
            };
        }

        /// <summary>A tip: its text key is its name without spaces ("Tip" + the rest).</summary>
        private static T Tip<T>(string name, int priority, int maxDisplayTimes, System.Action<T> set = null) where T : AbstractTip
        {
            return Scenes.Prefab<T>(name, t =>
            {
                t.textKey = "Tip" + name.Replace(" Tip", "").Replace(" ", "");
                t.priority = priority;
                t.maxDisplayTimes = maxDisplayTimes;
                set?.Invoke(t);
            });
        }

        /// <summary>The night's scene values: when a storm strikes, the wind's particles, and the crates that storms wash ashore.</summary>
        public static void Night(TurnComponent turn, WindManager wind, StormManager storms)
        {
            turn.stormStartTime = StormStartTime;
            wind.windParticleSystem = Child(wind, "Wind Particles").gameObject.AddComponent<ParticleSystem>();
            wind.leafParticleSystem = Child(wind, "Leaf Particles").gameObject.AddComponent<ParticleSystem>();
            storms.floatingCratePrefab = FloatingCratePrefab;
        }
    }
}
