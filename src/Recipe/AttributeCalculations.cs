using System;

namespace Jalmeria.Recipe
{
    /// <summary>
    /// How one attribute is computed, with one calculation per required material.
    /// </summary>
    [Serializable]
    public class AttributeCalculations
    {
        public string attributeName;
        public AttributeCalculation[] calculations;
    }
}
