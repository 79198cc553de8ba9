using Jalmeria.Map;
using Jalmeria.Steam;
using UnityEngine.Events;

namespace Jalmeria.Example
{
    /// <summary>
    /// The developers' cheat codes and the Steam stats that the game counts.
    /// </summary>
    public static partial class Content
    {
        /// <summary>The Steam stats' names in the Steam back end.</summary>
        public const string CratesOpenedStat = "CratesOpened", TotalSpentTimeStat = "TotalSpentTime", LongestRunStat = "LongestRun",
            TotalWastedTimeStat = "TotalWastedTime";

        /// <summary>
        /// The level's cheat code manager: its codes (typed letter by letter; they use no letter
        /// that the level's keys already take), the food it drops, its storm and tornado.
        /// </summary>
        public static void Cheats(CheatCodeManager cheats)
        {
            cheats.foodItem = Items["Berries"].mapEntity.GetComponent<ItemOnMap>();
            cheats.storm = Storm;
            cheats.tornado = Tornado;
            (string code, UnityAction call)[] codes =
            {
                ("immune", cheats.ToggleGodMode), ("feed", cheats.AddFood), ("windy", cheats.PlanStormNextTurn),
                ("funnel", cheats.PlanTornadoNextTurn), ("family", cheats.SpawnVillagers), ("flatten", cheats.TurnBuildingsToRubble),
                ("winall", () => cheats.SetAllScenariosCleared(true)), ("nullify", () => cheats.SetAllScenariosCleared(false)),
                ("winfifty", cheats.SetHalfScenariosCleared), ("wipe", cheats.ResetSteamStats),
            };
            cheats.cheatCodes = new string[codes.Length];
            cheats.actions = new UnityEvent[codes.Length];
            for (int i = 0; i < codes.Length; i++)
            {
                cheats.cheatCodes[i] = codes[i].code;
                cheats.actions[i] = new UnityEvent();
                cheats.actions[i].AddListener(codes[i].call);
            }
        }

        /// <summary>The crates opened, counted by the achievement manager.</summary>
        public static void Achievements(AchievementManager achievements)
        {
            achievements.pirateStat = new SteamStat { apiName = CratesOpenedStat };
        }

        /// <summary>The village's stats: hours spent, hours left unspent at night, and the longest run in days.</summary>
        public static void SteamStats(Village.Village village)
        {
            village.totalSpentTimeStat = new SteamStat { apiName = TotalSpentTimeStat };
            village.longestRunStat = new SteamStat { apiName = LongestRunStat };
            village.totalWastedTimeStat = new SteamStat { apiName = TotalWastedTimeStat };
        }
    }
}
