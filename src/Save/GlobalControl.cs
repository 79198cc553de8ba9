using Jalmeria.Item;
using Jalmeria.Localization;
using Jalmeria.Recipe;
using Jalmeria.Storm;
using Jalmeria.Village;
using UnityEngine;

namespace Jalmeria.Save
{
    /// <summary>
    /// Lives across scene loads and holds session settings and debug flags.
    /// </summary>
    public class GlobalControl : MonoBehaviour
    {
        //Static instance of GlobalControl which allows it to be accessed by any other script.
        private static GlobalControl instance;

        /// <summary>
        /// Non-serialized fields are not stored by Unity and hold per-session values only.
        /// </summary>
        [System.NonSerialized]
        public SaveInfo saveInfo;

        [System.NonSerialized]
        public string saveFileName;

        [System.NonSerialized]
        public int levelDataIndex;
        
        public string gameVersion;

        public string seed;
        
        [System.NonSerialized]
        public Villager[] selectedTeam;

        [System.NonSerialized]
        public NewSurvivalGameParameters newSurvivalGameParameters;

        [System.NonSerialized]
        public GameConstants.GameDifficulty gameDifficulty;

        public SavablePrefabDictionary prefabDictionary;

        public bool steamVersion;

        public bool openCampaignMenuOnTitleScreen;

        public static GlobalControl Instance
        {
            get
            {
                return instance;
            }
        }

        public bool demo;
        public bool debug;
        public bool godMode;

        public bool unlockAll;

        public bool noNight;

        public Storm.AbstractStorm forceStorm;

        //Awake is always called before any Start functions
        void Awake()
        {
            //Check if instance already exists
            if (instance == null)
            {
                //if not, set instance to this
                DontDestroyOnLoad(gameObject);
                // The instance is set only after DontDestroyOnLoad, so the kept object is the one
                // every scene reads.
                instance = this;
            }
            //If instance already exists and it's not this:
            else if (instance != this)
            {
                //Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of a GlobalControl.
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// A null seed draws a random one. The team and index are stored before the load so the
        /// next scene can read them.
        /// </summary>
        public void StartLevel(int levelIndex, Villager[] selectedTeam, string seed = null)
        {
            this.selectedTeam = selectedTeam;
            this.seed = seed == null ? Jalmeria.ProcGen.MapGenerator.GetRandomSeed() : seed;
            levelDataIndex = levelIndex;
            // Loads scene build index 1.
            LoadingManager.Instance.LoadScene(1);
        }

        private void Update()
        {
            //LOCALIZATION MANAGER DEBUG
            if (RebindableInput.GetKeyDown("NextLanguage"))
            {
                LocalizationManager.Instance.SelectNextLanguage();
            }
            else if (RebindableInput.GetKeyDown("PrevLanguage"))
            {
                LocalizationManager.Instance.SelectPrevLanguage();
            }
        }
    }
}
