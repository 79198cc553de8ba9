/*
 * Unity component that replaces its entity with `replacementEntity` while the current day falls
 * inside `yearPeriod`; `PlantUtil.ProcessNewTurn` reads it each turn.
 */
using Jalmeria.Attribute;
using UnityEngine;

namespace Jalmeria.Map.Plant
{
    public class ChangingInPeriod : MonoBehaviour
    {
        public bool dontShowInPlantInfo; //for debug only
        public YearPeriod yearPeriod;
        public MapEntity replacementEntity;
    }
}
