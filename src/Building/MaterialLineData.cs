/*
 * Holds a material group, its material requirements and, for each material essence, the
 * availability info of each requirement.
 */
using System.Collections.Generic;
using Jalmeria.Recipe;
using Jalmeria.Item.Material;

namespace Jalmeria.Building
{
    public class MaterialLineData
    {
        public MaterialGroup group;
        public List<MaterialRequirement> matReqs;
        public Dictionary<MaterialEssence, Dictionary<MaterialRequirement, AvailableItemInfo>> itemInfos;

        /// <summary>
        /// Returns the inner dictionary for the essence, creating and storing an empty one on first
        /// request. itemInfos must be assigned beforehand, because it is not created here.
        /// </summary>
        public Dictionary<MaterialRequirement, AvailableItemInfo> GetCategDict(MaterialEssence essence)
        {
            Dictionary<MaterialRequirement, AvailableItemInfo> result;
            if (!itemInfos.TryGetValue(essence, out result))
            {
                result = new Dictionary<MaterialRequirement, AvailableItemInfo>();
                itemInfos.Add(essence, result);
            }
            return result;
        }
    }

}
