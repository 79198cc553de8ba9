/*
 * Lists villagers without a home while the house tab is open. For finished dwellings it also shows
 * each one's dwelling overlay on the map and hides its damage overlay, and disabling the tab swaps
 * them back.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.Village;
using Jalmeria.Village.Manager;
using Jalmeria.UI.VillagerUI;

namespace Jalmeria.UI.Tab.Content
{
using Village = Jalmeria.Village.Village;

public class HouseTabContent : TabContent
{
	public GameObject homelessVillagersList;
	public HomelessVillagerListItem homelessVillagerListItemPrefab;
	public GameObject homelessVillagersPanel;
	public GameObject noHomelessVillagersPanel;

	public HouseTool houseTool;

	void Awake () {
	}

	protected override void OnEnable () {
		base.OnEnable ();
		SetUIOnMapActivation (true);
		UpdateContent ();
	}

	// Check for active and deactive Dwelling UIs on map
	void SetUIOnMapActivation (bool activateDwelling) {
		foreach (Building.Dwelling dwelling in Village.Instance.Dwellings) {
			Building.Building building = dwelling.GetComponent<Building.Building>();
			if (!building.IsBeingBuilt ()) {
				if (building.damagedUIOnMap != null && building.CurrentStructure < building.maxStructure) {
					building.damagedUIOnMap.gameObject.SetActive (!activateDwelling);
				}
				dwelling.dwellingUIOnMap.gameObject.SetActive (activateDwelling);
			}
		}
	}

	public override void UpdateContent () {
		Utility.HideToolTips (gameObject);
		UpdateHomelessVillagersList ();
	}

	protected override void OnDisable () {
		base.OnDisable ();
		SetUIOnMapActivation (false);
	}

	/// <summary>
	/// Rebuilds the list from scratch, and each item receives the shared houseTool. With no
	/// homeless villagers, only the empty-state panel shows.
	/// </summary>
	public void UpdateHomelessVillagersList () {
		Utility.RemoveAllChildren (homelessVillagersList);
		bool noHomeless = true;
		foreach (Villager villager in Village.Instance.HomelessVillagers) {
			HomelessVillagerListItem item = Instantiate(homelessVillagerListItemPrefab, homelessVillagersList.transform, false);
			item.houseTool = houseTool;
			item.SetVillager (villager);
			noHomeless = false;
		}
		homelessVillagersPanel.SetActive(!noHomeless);
		noHomelessVillagersPanel.SetActive(noHomeless);
	}
}
}
