/*
 * Tip that applies while no tool of the chosen category exists, either equipped by a villager or
 * lying on the map. Tools from both places go into one list, and any match makes the condition
 * false.
 */
using System.Collections.Generic;
using Jalmeria.Item.Tool;
using Jalmeria.Map;
using Jalmeria.Village;

namespace Jalmeria.Tips
{
	public class NoToolTip: AbstractTip
	{
        public ToolCategory toolCategory;

        public override bool ConditionsMet()
        {
            List<ToolInstance> toolListToExamine = new List<ToolInstance>();
            foreach (Villager villager in Village.Village.Instance.Villagers)
            {
                if (villager.EquippedTool != null)
                {
                    // Villagers with nothing equipped are skipped, so only real tools reach the
                    // category check.
                    toolListToExamine.Add(villager.EquippedTool.GetComponent<ToolInstance>());
                }
            }
            toolListToExamine.AddRange(Village.Village.Instance.levelMap.ListMapEntitiesWithComponent<ToolInstance>());

            foreach (ToolInstance tool in toolListToExamine)
            {
                // Each tool's category is read through its ItemOnMap item, so every examined tool
                // needs that component.
                if (tool.GetComponent<ItemOnMap>().item.GetComponent<Item.Tool.Tool>().category == toolCategory)
                {
                    return false;
                }
            }
            return true;
        }
	}
}
