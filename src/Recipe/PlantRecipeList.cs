/*
 * Component holding the plant recipes of one list; an object can carry at most one.
 */
using System;
using UnityEngine;

namespace Jalmeria.Recipe
{
    [Serializable]
    [DisallowMultipleComponent]
    public class PlantRecipeList : MonoBehaviour
    {
        public PlantRecipe[] recipes;
    }
}
