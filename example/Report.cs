/*
 * Turns the running level into console text: Island draws the map as a letter grid, Village lists
 * the turn, villagers, food, items and buildings, and Journal reads the journal window's texts.
 * Each reads the current village or UI manager instance, so a level scene must be built and
 * running first.
 */
using System.Linq;
using System.Text;
using Jalmeria.Map;
using Jalmeria.ProcGen;
using Jalmeria.Save;
using Jalmeria.UI;
using UnityEngine.UI;

namespace Jalmeria.Example
{
    /// <summary>What the player sees, as text: the island, the village and the journal.</summary>
    public static class Report
    {
        public static string Island()
        {
            LevelMap map = Jalmeria.Village.Village.Instance.levelMap;
            StringBuilder text = new StringBuilder();
            text.AppendLine("Island " + map.size + "x" + map.size + ", seed " + GlobalControl.Instance.seed + " (" + MapGenerator.GetLongSeed(GlobalControl.Instance.seed) + ")");
            // Rows run from the top row j = size - 1 down to 0, so with size 3 the lines are j =
            // 2, 1, 0 and the map prints with its highest row first.
            for (int j = map.size - 1; j >= 0; j--)
            {
                for (int i = 0; i < map.size; i++)
                {
                    text.Append(Symbol(map, i, j));
                }
                text.AppendLine();
            }
            return text.ToString();
        }

        /// <summary>One letter a cell: water ~, and else the first letter of what stands highest on it, its soil and rock layers left out.</summary>
        private static char Symbol(LevelMap map, int i, int j)
        {
            MapCell cell = map.GetCell(i, j);
            // Terrain and soil layer entities are dropped; sorting by firstFloor and taking the
            // last gives the highest one, or an empty name when none remain.
            string top = map.EntitiesByPos[i][j].Where(e => e.GetComponent<Terrain>() == null && e.GetComponent<SoilLayer>() == null)
                .OrderBy(e => e.firstFloor).Select(e => e.name).LastOrDefault() ?? "";
            // Water wins over anything standing on the cell: the altitude is checked after the
            // name is found.
            if (cell.Altitude < 0)
            {
                return '~';
            }
            return top.Length > 0 ? char.ToLowerInvariant(top[0]) : '.';
        }

        public static string Village()
        {
            Jalmeria.Village.Village village = Jalmeria.Village.Village.Instance;
            StringBuilder text = new StringBuilder();
            text.AppendLine("Turn " + village.levelMap.calendar.turn + ", " + village.levelMap.calendar.Season);
            foreach (Jalmeria.Village.Villager villager in village.Villagers)
            {
                text.AppendLine("  " + villager.name + ": health " + villager.currentHealth + "/" + villager.maxHealth + ", action time " + villager.actionTime);
            }
            text.AppendLine("  Food: " + village.GetAvailableFoodQuantity());
            // Instances are summed by item name, so stacks of 3 and 4 of one item print as one
            // line with 7.
            foreach (var group in village.GetItemInstances().GroupBy(i => i.item.name))
            {
                text.AppendLine("  " + group.Key + ": " + group.Sum(i => i.quantity));
            }
            foreach (Building.Building building in village.levelMap.GetEntities().Select(e => e.GetComponent<Building.Building>()).Where(b => b != null))
            {
                text.AppendLine("  Building: " + building.name);
            }
            return text.ToString();
        }

        /// <summary>The journal window's texts, as shown.</summary>
        public static string Journal()
        {
            return "Journal:\n" + string.Join("\n", UIManager.Instance.journalWindow.GetComponentsInChildren<Text>()
                .Where(t => !string.IsNullOrEmpty(t.text)).Select(t => "  " + t.text + Health(t)));
        }

        /// <summary>The health bar beside a villager's name in the journal.</summary>
        private static string Health(Text name)
        {
            UI.Journal.VillagerReportPanel panel = name.GetComponentInParent<UI.Journal.VillagerReportPanel>();
            // Only the panel's own name text gets the health; its other texts, and texts outside
            // any report panel, get nothing.
            return panel != null && panel.villagerName == name ? ", health " + panel.healthBar.value + "/" + panel.healthBar.maxValue : "";
        }
    }
}
