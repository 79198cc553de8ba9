/*
 * Instantiates the three kinds of building overlay under this object and links each one to its
 * building. It also gives the building a reference back to the overlay for later updates.
 */
using Jalmeria.Building;
using UnityEngine;

namespace Jalmeria.UI.MapUI
{
    /// <summary>
    /// Creates the UI shown on the map over buildings; every piece is a child of this object, and
    /// the building keeps a reference to it.
    /// </summary>
    public class UIOnMapManager : MonoBehaviour
    {
        private static UIOnMapManager instance;
        public static UIOnMapManager Instance { get { return instance; } }

        public BuildingSiteUIOnMap buildingSiteUIOnMapPrefab;
        public DamagedBuildingUIOnMap damagedBuildingUIOnMapPrefab;
        public UIOnMap dwellingUIOnMapPrefab;

        private void Awake()
        {
            // Each new instance replaces the previous one, and nothing keeps it across scenes.
            instance = this;
        }

        public void CreateBuildingSiteUIOnMap(Building.Building building)
        {
            building.siteUIOnMap = Create(buildingSiteUIOnMapPrefab, building);
            // Sets the bar without a tween, so it starts at the current progress.
            building.siteUIOnMap.UpdateBar(false, 0);
        }

        public void CreateDamagedBuildingUIOnMap(Building.Building building)
        {
            building.damagedUIOnMap = Create(damagedBuildingUIOnMapPrefab, building);
            building.damagedUIOnMap.UpdateStars();
        }

        public void CreateDwellingUIOnMap(Dwelling dwelling)
        {
            // Dwellings use the plain UIOnMap, and their slots find the building through it.
            dwelling.dwellingUIOnMap = Create(dwellingUIOnMapPrefab, dwelling.GetComponent<Building.Building>());
        }

        private T Create<T>(T prefab, Building.Building building) where T : UIOnMap
        {
            T uiOnMap = Instantiate(prefab, transform, false);
            // Set right after Instantiate, before the overlay's first LateUpdate reads it.
            uiOnMap.building = building;
            return uiOnMap;
        }
    }
}
