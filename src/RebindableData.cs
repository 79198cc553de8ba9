/*
 * Keeps one list of key bindings for the whole game and hands it to whatever reads input. Awake
 * makes the first instance a persistent singleton. GetCurrentKeys builds the bound list once from
 * defaultKeys and PlayerPrefs. SetKey changes that same list and the stored preference, so later
 * reads see a rebind without a reload.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalmeria
{
    /// <summary>
    /// Holds the key bindings: the defaults, overridden by the keys the player chose, which are
    /// kept in PlayerPrefs under "Key_" + input name. The first instance lives across scenes.
    /// </summary>
    public class RebindableData : MonoBehaviour
    {
        /// <summary>
        /// A binding for "EndTurn" is stored under "Key_EndTurn" as the KeyCode's name, for example
        /// "Space".
        /// </summary>
        private const string PREFS_PREFIX = "Key_";

        private static RebindableData instance;
        public static RebindableData Instance { get { return instance; } }

        /// <summary>
        /// The initializer only seeds a new component, because Unity serializes this public list
        /// and values set in the inspector replace it. Several names may share a key, as Cancel and
        /// Menu both do with Escape.
        /// </summary>
        public List<RebindableKey> defaultKeys = new List<RebindableKey>
        {
            new RebindableKey("Cancel", KeyCode.Escape),
            new RebindableKey("Menu", KeyCode.Escape),
            new RebindableKey("Confirm", KeyCode.Return),
            new RebindableKey("EndTurn", KeyCode.Space),
            new RebindableKey("RotateBuilding", KeyCode.R),
            new RebindableKey("Toggle HUD", KeyCode.H),
            new RebindableKey("VisionMode", KeyCode.Tab),
            new RebindableKey("CleanTooltips", KeyCode.C),
            new RebindableKey("StorageWindow", KeyCode.S),
            new RebindableKey("SkillsWindow", KeyCode.K),
            new RebindableKey("ObjectivesWindow", KeyCode.O),
            new RebindableKey("JournalWindow", KeyCode.J),
            new RebindableKey("MapUp", KeyCode.UpArrow),
            new RebindableKey("MapDown", KeyCode.DownArrow),
            new RebindableKey("MapLeft", KeyCode.LeftArrow),
            new RebindableKey("MapRight", KeyCode.RightArrow),
            new RebindableKey("Category1", KeyCode.Alpha1),
            new RebindableKey("Category2", KeyCode.Alpha2),
            new RebindableKey("Category3", KeyCode.Alpha3),
            new RebindableKey("Category4", KeyCode.Alpha4),
            new RebindableKey("Category5", KeyCode.Alpha5),
            new RebindableKey("Category6", KeyCode.Alpha6),
            new RebindableKey("Category7", KeyCode.Alpha7),
            new RebindableKey("Category8", KeyCode.Alpha8),
            new RebindableKey("Category9", KeyCode.Alpha9),
            new RebindableKey("Unstuck", KeyCode.F12),
            new RebindableKey("DebugInfo", KeyCode.F3),
            new RebindableKey("NextLanguage", KeyCode.F10),
            new RebindableKey("PrevLanguage", KeyCode.F9)
        };

        private List<RebindableKey> currentKeys;

        private void Awake()
        {
            // A later copy destroys itself, so Instance keeps pointing at the first surviving
            // object.
            if (instance == null)
            {
                DontDestroyOnLoad(gameObject);
                instance = this;
            }
            else if (instance != this)
            {
                Destroy(gameObject);
            }
        }

        public List<RebindableKey> GetCurrentKeys()
        {
            // Built only on the first call and then reused, so every caller shares the same
            // RebindableKey objects.
            if (currentKeys == null)
            {
                currentKeys = new List<RebindableKey>();
                foreach (RebindableKey defaultKey in defaultKeys)
                {
                    KeyCode input;
                    // A missing preference, or a stored string that is not a KeyCode name, falls
                    // back to the default key.
                    if (!PlayerPrefs.HasKey(PREFS_PREFIX + defaultKey.inputName)
                        || !Enum.TryParse(PlayerPrefs.GetString(PREFS_PREFIX + defaultKey.inputName), out input))
                    {
                        input = defaultKey.input;
                    }
                    currentKeys.Add(new RebindableKey(defaultKey.inputName, input));
                }
            }
            return currentKeys;
        }

        /// <summary>
        /// Binds the input name to a new key and keeps the choice in PlayerPrefs.
        /// </summary>
        public void SetKey(string inputName, KeyCode input)
        {
            // Every entry with this name changes. A name missing from defaultKeys changes nothing
            // here, and its preference is never read back, because GetCurrentKeys only looks up
            // default names.
            foreach (RebindableKey key in GetCurrentKeys())
            {
                if (key.inputName == inputName)
                {
                    key.input = input;
                }
            }
            PlayerPrefs.SetString(PREFS_PREFIX + inputName, input.ToString());
            // Writes the preferences to disk now rather than waiting for the application to quit.
            PlayerPrefs.Save();
        }
    }
}
