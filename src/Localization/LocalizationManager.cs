using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Jalmeria.Localization
{
    /// <summary>
    /// Scene-wide translation table: loads one `key=value` file per language, looks texts up by
    /// key and tells listeners when the language changes; only the first instance is kept.
    /// </summary>
    public class LocalizationManager : MonoBehaviour
    {
        /// <summary>
        /// Kind of name a key is built from; it prefixes the name in the key.
        /// </summary>
        public enum TranslationCateg
        {
            Item,
            ItemDesc,
            ItemGroup,
            MatCateg,
            ToolCategory,
            MapEntity,
            MapEntityDesc,
            BuildingGroup,
            ConstProcDescription,
            ConstProcProcess,
            ConstProcPart,
            PlantGroup,
            Skill,
            TraitName,
            TraitDesc,
            Modifier,
            StormType,
            GameMode,
            ScenarioName,
            ScenarioDesc,
            ScenarioRestrictions,
            Key
        }

        private const string LANGUAGE_PREF = "Language";

        private static LocalizationManager instance;
        public static LocalizationManager Instance { get { return instance; } }

        /// <summary>
        /// Language codes in switching order; each one is a file named code + ".txt".
        /// </summary>
        public string[] languages = { "en", "fr" };
        public string translationsPath = Path.Combine(AppContext.BaseDirectory, "Localization", "Translations");

        public event Action onLanguageChanged;

        private int languageIndex;
        private Dictionary<string, string> translations = new Dictionary<string, string>();

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
                // The last chosen language is kept across runs; an unknown one falls back to the first.
                languageIndex = Math.Max(0, Array.IndexOf(languages, PlayerPrefs.GetString(LANGUAGE_PREF, languages[0])));
                LoadLanguage();
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public string GetKey(string name, TranslationCateg categ)
        {
            return categ + "_" + name;
        }

        /// <summary>
        /// Returns the text of the key in the current language, or the key itself when it has no
        /// translation. Placeholders such as %qty% are left for the caller to replace.
        /// </summary>
        public string GetTranslation(string key)
        {
            string text;
            return translations.TryGetValue(key, out text) ? text : key;
        }

        public string GetTranslation(string name, TranslationCateg categ)
        {
            return GetTranslation(GetKey(name, categ));
        }

        public void SelectNextLanguage()
        {
            SelectLanguage((languageIndex + 1) % languages.Length);
        }

        public void SelectPrevLanguage()
        {
            SelectLanguage((languageIndex + languages.Length - 1) % languages.Length);
        }

        private void SelectLanguage(int index)
        {
            languageIndex = index;
            PlayerPrefs.SetString(LANGUAGE_PREF, languages[index]);
            PlayerPrefs.Save();
            LoadLanguage();
            if (onLanguageChanged != null)
            {
                onLanguageChanged();
            }
        }

        /// <summary>
        /// Reads `key=value` lines; blank lines and lines starting with # are skipped, and \n in a
        /// value stands for a line break.
        /// </summary>
        private void LoadLanguage()
        {
            translations.Clear();
            foreach (string line in File.ReadLines(Path.Combine(translationsPath, languages[languageIndex] + ".txt")))
            {
                int separator = line.IndexOf('=');
                if (line.Length == 0 || line[0] == '#' || separator < 0)
                {
                    continue;
                }
                translations[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim().Replace("\\n", "\n");
            }
        }
    }
}
