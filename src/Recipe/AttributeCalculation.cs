using System;

namespace Jalmeria.Recipe
{
    /// <summary>
    /// A fixed amount, plus the chosen material's attribute value when addMaterialAttribute is set.
    /// </summary>
    [Serializable]
    public class AttributeCalculation
    {
        public int amount;
        public bool addMaterialAttribute;
    }
}
