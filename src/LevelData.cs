/*
 * Level configuration read by LevelController. It holds the map source, raft prefabs, arrivals and
 * storms, and end-of-campaign data. Arrivals and storms each have a predefined table keyed by turn
 * and a delay range for random generation, and a bool selects which one is used. Integer settings
 * at -1 mean the option is off.
 */
using System;

using Jalmeria.Map;
using Jalmeria.Village;
using Jalmeria.Map.Renderer;
using Jalmeria.Storm;
using Jalmeria.ProcGen;

using static Jalmeria.Map.MapUtility;

namespace Jalmeria
{
    public class LevelData : UnityEngine.MonoBehaviour
    {
        public Villager[] testSelectedTeam;
        public LevelMap predefinedMap;
        public MapGenerator mapGenerator;

        public RaftRenderer raft2SpotsPrefab;
        public RaftRenderer raft3SpotsPrefab;

        public bool useGeneratedArrivals;
        public PredefinedArrivalData[] predefinedArrivalDatas;
        public GeneratedArrivalsData generatedArrivalsData;

		public bool useGeneratedStorms;
		public PredefinedStormData[] predefinedStormDatas;
		public GeneratedStormsData generatedStormsData;

		public ObjectiveList objectiveList;
        public CampaignLevelEndData campaignLevelEndData;
        public CrateContentList crateContentList;

        public int stuckOnTurn = -1;
        public int customSize = -1;
        /// <summary>
        /// When not -1, every newcomer's action time and turn-produced time start at this value.
        /// </summary>
        public int startWithHours = -1;

        [Serializable]
        public class PredefinedArrivalData
        {
			public int turn;
			public Villager[] newcomers;
			/// <summary>
			/// When false, startPos and endPos are used as given instead of a random shore route.
			/// </summary>
			public bool generatePath;
			public Vector2I startPos;
			public Vector2I endPos;
            public RaftRenderer specialRaftPrefab;
        }

        [Serializable]
        public class GeneratedArrivalsData
        {
            /// <summary>
            /// Passed to Unity's integer Random.Range, so maxRaftDelay itself is never drawn.
            /// </summary>
            public int minRaftDelay;
            public int maxRaftDelay;
        }

        [Serializable]
        public class PredefinedStormData
		{
            public int turn;
            public AbstractStorm storm;
        }

        [Serializable]
        public class GeneratedStormsData
        {
            [Serializable]
            public struct StormData 
            {
                public AbstractStorm storm;
                /// <summary>
                /// A storm can be chosen only when the current calendar season appears in this
                /// list.
                /// </summary>
                public Climate.Season[] seasons;
			}

            /// <summary>
            /// A value of -1 disables storm generation even when useGeneratedStorms is true.
            /// </summary>
            public int minStormDelay;
            public int maxStormDelay;
            public StormData[] stormDatas;
        }

        [Serializable]
        public class CampaignLevelEndData 
        {
            public Vector2I raftEndPos;
            public bool isLastTutorialLevel;
            public RaftRenderer leavingRaftPrefab;
        }
    }
}
