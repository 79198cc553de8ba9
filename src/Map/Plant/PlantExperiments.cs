/*
 * Debug controller on a UI button that advances the level calendar one turn at a time. Each turn
 * runs plant processing and then animal processing, and the button label is refreshed afterwards.
 * Autoplay repeats this on a timer.
 */
using Jalmeria.Map.Animation;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.Map.Plant
{
    public class PlantExperiments : MonoBehaviour
    {

        /// <summary>
        /// Assigned in `Awake`, so it stays null until the object has awoken, and a later instance
        /// overwrites it.
        /// </summary>
        public static PlantExperiments instance; //singleton

        public LevelMap levelMap; //avoid searching and searching :)
        public float autoplayDelay;

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// The turn counter is raised before processing, so plants and animals see the new turn
        /// number. The button is disabled while the turn runs.
        /// </summary>
        public void NextTurn()
        {
            levelMap.calendar.turn++;
            GetComponent<Button>().interactable = false;
            PlantUtil.ProcessNewTurn(levelMap);
            AnimalUtil.ProcessNewTurn(levelMap, levelMap.calendar.turn);
            GetComponentInChildren<Text>().text = "Turn: " + levelMap.calendar.DisplayTurn;
            GetComponent<Button>().interactable = true;
        }

        public void Autoplay()
        {
            // `Invoke` looks the method up by its name string, so renaming `NextTurnAutoplay`
            // breaks autoplay without a compile error.
            Invoke("NextTurnAutoplay", autoplayDelay);
        }

        /// <summary>
        /// Reschedules itself after every turn, so once started the turns keep advancing every
        /// `autoplayDelay` seconds.
        /// </summary>
        private void NextTurnAutoplay()
        {
            NextTurn();
            Invoke("NextTurnAutoplay", autoplayDelay);
        }

    }
}
