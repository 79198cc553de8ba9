/*
 * Shows the turn journal: SetTurnReportData hands a TurnReportData to the journal window and then
 * fades the window in, so the data is set before it becomes visible. The other classes hold plain
 * report data: the turn number, per-villager health changes, produced time and death, storm
 * results, newcomers and a tip.
 */
using UnityEngine;

using Jalmeria.UI.Journal;
using Jalmeria.UI;
using Jalmeria.Village;
using Jalmeria.Building;
using Jalmeria.Tips;

namespace Jalmeria.Journal
{
	public class JournalManager : MonoBehaviour
	{
		public JournalWindow journalWindow;

		public void SetTurnReportData(TurnReportData data)
		{
			this.journalWindow.SetData(data);
			this.journalWindow.fadingUI.FadeIn();
		}
	}

	public class TurnReportData
	{
		public int turn;
		public VillagerReportData[] villagerReportDatas;
		public StormReportData stormReportData;
		public Villager[] newcomers;
		public AbstractTip tip;
	}

	public class VillagerReportData
	{
		public Villager villager;
		public System.Collections.Generic.List<int> healthVariationAmounts;
		public System.Collections.Generic.List<Village.Village.HealthVariationCause> healthVariationCauses;
		public int producedTime;
		public bool dead;
	}

	public class StormReportData
	{
		public string stormTypeLangKey;
		public int stormStrength;
		public System.Collections.Generic.List<Jalmeria.Building.Building> destroyedBuildings;
	}
}
