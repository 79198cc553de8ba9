/*
 * Spawns critters at random times on map cells whose single element matches one of each critter
 * type's terrain prefab ids. InitPotentialPositions scans the whole village map once to build
 * every type's candidate cell list, then starts one spawn coroutine per type. Each coroutine waits
 * a random delay and places an instance, flipped half of the time, on a random candidate cell. It
 * then restarts itself, so spawning repeats for as long as candidates exist.
 */
namespace Jalmeria.Map {
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalmeria.Save;

public class CrittersManager : MonoBehaviour
{
	[System.Serializable]
	public class CritterData
	{
		public MapEntity mapEntityPrefab;
		public PrefabIdentifier[] validTerrains;
		public float appearanceMinDelay;
		public float appearanceMaxDelay;
		private List<Vector2I> potentialPositions;

		public List<Vector2I> PotentialPositions { get; set; }
	}

	public CritterData[] crittersData;

	public void InitPotentialPositions()
	{
		foreach (CritterData critterData in crittersData)
		{
			critterData.PotentialPositions = new List<Vector2I>();
		}

		LevelMap levelMap = Village.Village.Instance.levelMap;

		for (int i = 0; i < levelMap.size; i++)
		{
			for (int j = 0; j < levelMap.size; j++)
			{
				MapCell mapCell = levelMap.GetCell(i, j);

				// Only cells holding exactly one element qualify; that element's entity prefab id
				// is matched against each type's terrains.
				if (mapCell.ListElements().Length == 1)
				{
					var entityId = mapCell.ListElements()[0].MapEntity.GetComponent<PrefabIdentifier>();

					foreach (CritterData critterData in crittersData)
					{
						if (IsValidTerrain(entityId, critterData.validTerrains))
						{
							critterData.PotentialPositions.Add(mapCell.Position);
						}
					}
				}
			}
		}

		foreach (CritterData critterData in crittersData)
		{
			StartCoroutine(SpawnCritter(critterData));
		}

	}

	private IEnumerator SpawnCritter(CritterData critterData)
	{
		yield return new WaitForSeconds(Random.Range(critterData.appearanceMinDelay, critterData.appearanceMaxDelay));
		// With no candidates the coroutine ends without rescheduling, so that critter type never
		// spawns.
		if (critterData.PotentialPositions.Count > 0)
		{
			int rdmIndex = Random.Range(0, critterData.PotentialPositions.Count);
			Vector2I selectedPosition = critterData.PotentialPositions[rdmIndex];

			var crittersEntity = Instantiate(critterData.mapEntityPrefab);
			crittersEntity.name = critterData.mapEntityPrefab.name;
			if (Random.Range(0, 2) == 0)
			{
				crittersEntity.GetComponent<Jalmeria.Map.Renderer.MapEntityRenderer>().flipX = true;
			}
			Village.Village.Instance.levelMap.AddEntity(crittersEntity, selectedPosition.x, selectedPosition.y);

			StartCoroutine(SpawnCritter(critterData));
		}
	}

	private bool IsValidTerrain(PrefabIdentifier id, PrefabIdentifier[] validTerrains)
	{
		foreach (PrefabIdentifier validTerrain in validTerrains)
		{
			// An entity without a PrefabIdentifier gives a null id, which never matches.
			if (id != null && validTerrain.id == id.id)
			{
				return true;
			}
		}
		return false;
	}
}
}
