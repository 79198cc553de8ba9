/*
 * Holds the text of one scenario restriction row, filled in by ScenarioDetails.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    public class RestrictionItem : MonoBehaviour
    {
        public Text text;
    }
}
