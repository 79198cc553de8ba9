/*
 * Component holding the craft recipe groups of one list; an object can carry at most one.
 */
using System;
using UnityEngine;

namespace Jalmeria.Recipe
{
    [Serializable]
    [DisallowMultipleComponent]
    public class CraftRecipeList : MonoBehaviour
    {
        public CraftRecipeGroup[] groups;
    }
}
