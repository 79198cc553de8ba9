/*
 * Unity component that schedules the replacement of its entity once a delay has passed since
 * `appearanceTurn`. `PlantUtil` compares `appearanceTurn + DelayInTurn` against the calendar turn.
 * When one entity replaces another, `code` is used to carry `appearanceTurn` over to the new
 * component.
 */
using Jalmeria.Attribute;
using UnityEngine;

namespace Jalmeria.Map.Plant
{
    public class ChangingWithTime : MonoBehaviour
    {

        public bool dontShowInPlantInfo; //for debug only
        /// <summary>
        /// Saved with the entity so the delay keeps counting across save and load.
        /// </summary>
        [FieldToSave]
        public int appearanceTurn;
        public float delayAmount;
        public DelayUnit delayUnit;
        public MapEntity replacementEntity;
        /// <summary>
        /// Matched by `PlantUtil.GetChangingWithTime`; a code with no characters never matches, so
        /// its timer restarts on replacement.
        /// </summary>
        public string code;

        public enum DelayUnit
        {
            Day, Year
        }

        /// <summary>
        /// Day amounts are truncated and years count 16 turns, for example 2.7 days gives 2 turns
        /// and 1.5 years gives 24.
        /// </summary>
        public int DelayInTurn
        {
            get
            {
                switch (delayUnit)
                {
                    case DelayUnit.Day:
                        return (int)delayAmount;
                    case DelayUnit.Year:
                        return (int)(delayAmount * 16f);
                }
                return 0;
            }
        }

    }
}
