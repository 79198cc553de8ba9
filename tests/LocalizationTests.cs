using System.IO;
using System.Linq;
using Jalmeria.Example;
using Jalmeria.Localization;
using Jalmeria.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Jalmeria.Tests
{
    /// <summary>Issue 4: the translations shipped with the game, and the language switch.</summary>
    public class LocalizationTests
    {
        [Fact]
        public void TitleTextsShowTheirTranslationAndFollowTheLanguageKey()
        {
            Setup.Title();
            SurvivalMenu menu = Scenes.Find<SurvivalMenu>();
            Text difficulty = menu.difficultyDescription.GetComponent<Text>();
            Text firstScenario = Object.FindObjectsOfType<ScenarioListItem>().First().nameLocalizedText.GetComponent<Text>();
            Assert.Equal(("The intended challenge.", "First Landing"), (difficulty.text, firstScenario.text));

            // The next-language key of the title switches every listening text.
            Play.PressKey(KeyCode.F10);
            Assert.Equal(("Le défi prévu.", "Premier débarquement"), (difficulty.text, firstScenario.text));

            // A key with no translation comes back as itself, so callers can still replace their
            // placeholders and a name built into a key still shows.
            LocalizationManager localization = LocalizationManager.Instance;
            Assert.Equal("Item_Unknown x2", localization.GetTranslation("Item_Unknown %qty%").Replace("%qty%", "x2"));
            Assert.Equal("ScenarioName_Unknown", localization.GetTranslation("Unknown", LocalizationManager.TranslationCateg.ScenarioName));
        }

        [Fact]
        public void EveryLanguageFileHoldsTheSameKeys()
        {
            Setup.Title();
            LocalizationManager localization = LocalizationManager.Instance;
            string[][] keys = localization.languages.Select(language => File.ReadLines(Path.Combine(localization.translationsPath, language + ".txt"))
                .Where(line => line.Length > 0 && line[0] != '#' && line.Contains('='))
                .Select(line => line.Substring(0, line.IndexOf('=')).Trim()).OrderBy(key => key).ToArray()).ToArray();

            Assert.All(keys, language => Assert.Equal(keys[0], language));
        }
    }
}
