/*
 * ReproduceIfPossible acts only on a listed season and day. It then tries candidate cells in
 * random order, placing a copy of this entity at the first that passes. Candidates lie in a ring
 * between minSpawnRadius and maxSpawnRadius. A cell passes if its height is within the altitude
 * bounds and it holds at least requiredEntityCount entities similar to requiredEntity. It must
 * also have nothing colliding, and no more than maxSimilarIndividuals nearby cells holding similar
 * entities.
 */
namespace Jalmeria.Map {
using System.Collections.Generic;
using UnityEngine;
using Jalmeria.Village;

//Adds a new individual in a random free position around this one when it is time to reproduce.
public class SimpleReproductionBehaviour : MonoBehaviour
{
	public ReproductionTime[] reproductionTimes;
	public float areaToCheckRadius;

	public int maxSimilarIndividuals;

	public int minAltitude;
	public int maxAltitude;
	public MapEntity requiredEntity;

	public int requiredEntityCount = 1;

	public float minSpawnRadius;
	public float maxSpawnRadius;

	private MapEntity mapEntity;

	private void Awake()
	{
		mapEntity = GetComponent<MapEntity>();
	}

	//Returns if a new plant was created or not
	public bool ReproduceIfPossible(LevelMap levelMap)
	{
		if (IsTimeToReproduce(levelMap))
		{
			List<Vector2I> spawnPositions = GetSpawnPositions(levelMap);
			// Each pick is removed from the list, so every candidate is tried at most once.
			while (spawnPositions.Count > 0)
			{
				int rdmIndex = Random.Range(0, spawnPositions.Count);
				Vector2I newIndividualPosition = spawnPositions[rdmIndex];
				spawnPositions.RemoveAt(rdmIndex);

				if ((IsElligible(newIndividualPosition, levelMap)
					&& CanSurviveAt(newIndividualPosition, levelMap)))
				{
					Reproduce(levelMap, newIndividualPosition);
					return true;
				}
			}
		}

		return false;
	}

	private List<Vector2I> GetSpawnPositions(LevelMap levelMap)
	{
		List<Vector2I> spawnPositionsAvailables = new List<Vector2I>();
		// Loop bounds use the floored radius, while the ring test compares exact squared floats;
		// e.g. min 1.5 and max 2.5 keep (2,0) and (2,1) but drop (1,1) at 2 and (2,2) at 8.
		int maxSpawnRadiusInt = Mathf.FloorToInt(maxSpawnRadius);
		float minSpawnRadiusSq = minSpawnRadius * minSpawnRadius;
		float maxSpawnRadiusSq = maxSpawnRadius * maxSpawnRadius;

		for (int i = -maxSpawnRadiusInt; i <= maxSpawnRadiusInt; i++)
		{
			for (int j = -maxSpawnRadiusInt; j <= maxSpawnRadiusInt; j++)
			{
				Vector2I pos = new Vector2I(mapEntity.positionOnMap.x + i, mapEntity.positionOnMap.y + j);
				int distSq = i * i + j * j;
				if (levelMap.IsValidPosition(pos)
					&& distSq >= minSpawnRadiusSq
					&& distSq <= maxSpawnRadiusSq)
				{
					spawnPositionsAvailables.Add(pos);
				}
			}
		}

		return spawnPositionsAvailables;
	}

	private bool CanSurviveAt(Vector2I newIndividualPosition, LevelMap levelMap)
	{
		int nbBushFound = 0;
		int areaToCheckRadiusInt = Mathf.FloorToInt(areaToCheckRadius);
		float areaToCheckRadiusSq = areaToCheckRadius * areaToCheckRadius;

		for (int i = -areaToCheckRadiusInt; i <= areaToCheckRadiusInt; i++)
		{
			for (int j = -areaToCheckRadiusInt; j <= areaToCheckRadiusInt; j++)
			{
				// The candidate cell itself is skipped, so only its neighbours count toward the
				// crowding limit.
				if (i == 0 && j == 0)
				{
					continue;
				}

				if (i * i + j * j <= areaToCheckRadiusSq)
				{
					Vector2I pos = new Vector2I(newIndividualPosition.x + i, newIndividualPosition.y + j);
					if (levelMap.IsValidPosition(pos))
					{
						if (MapUtility.FindSimilarEntities(mapEntity, levelMap, pos).Count > 0)
						{
							nbBushFound++;
						}
					}
				}
			}
		}

		// A neighbour cell counts once however many similar entities it holds.
		return nbBushFound <= maxSimilarIndividuals;
	}

	private bool IsElligible(Vector2I position, LevelMap levelMap)
	{
		//Check altitude
		int posAlt = levelMap.GetHeightMap()[position.x][position.y];
		if (posAlt < minAltitude || posAlt > maxAltitude)
			return false;

		//Check for required entities on that position
		if (MapUtility.FindSimilarEntities(requiredEntity, levelMap, position).Count < requiredEntityCount)
			return false;


		//Check for other entities that are already in that position
		return MapUtility.GetCollidingEntities(levelMap, mapEntity, position.x, position.y, entityToIgnore: mapEntity).Count == 0;
	}

	private void Reproduce(LevelMap levelMap, Vector2I position)
	{
		levelMap.AddEntity(MapUtility.InstantiateMapEntity(mapEntity, levelMap), position);
	}

	/// <summary>
	/// Compares the calendar's season and day of season with each configured time; an empty array
	/// never reproduces.
	/// </summary>
	private bool IsTimeToReproduce(LevelMap levelMap)
	{
		foreach (ReproductionTime reproductionTime in reproductionTimes)
		{
			if (levelMap.calendar.Season == reproductionTime.season
				&& levelMap.calendar.DayOfSeason == reproductionTime.day)
			{
				return true;
			}
		}
		return false;
	}

	[System.Serializable]
	public class ReproductionTime
	{
		public Climate.Season season;
		public int day;
	}
}
}
