/*
 * Makes a fish wander one cell at a time within maxDistFromCenter of basePosition, on cells whose
 * water height exceeds minWaterHeight. The path always holds two points. When a section ends,
 * UpdatePath moves the end point to the start and adds a new neighbour, and the index is stepped
 * back so the base class stays on section 0. UpdateCurrentFishCount changes the count and switches
 * that many renderer sprites on or off.
 */
namespace Jalmeria.Map {
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Jalmeria.Village;
using Jalmeria.Attribute;
using Jalmeria.Map.Renderer;
using Jalmeria.Map.Animation;

[RequireComponent(typeof(MapEntity))]
public class Fish : MovingOnWater
{
	public float maxDistFromCenter;
	public int minWaterHeight;
	public int maxFishCount;
	public FishRenderer fishRenderer;
	[FieldToSave] public int currentFishCount;

	private static readonly Vector2I[] DIRECTION_VECTORS = {new Vector2I(1, 0), new Vector2I(0, 1), new Vector2I(-1, 0), new Vector2I(0, -1)};

	protected override void Start()
	{
		var mapEntity = GetComponent<MapEntity>();
		Vector2I cellPos = mapEntity.positionOnMap;
		SetSimplePath(cellPos, cellPos);

		UpdatePath();

		base.Start();
	}

	protected override void CurrentSectionFinished()
	{
		//Change direction if the fish has reached the end of its path 
		UpdatePath();
		currentSectionIndex--;

		base.CurrentSectionFinished();
	}

	private Vector2I ChoseNextDirection()
	{
		Vector2I opposite = -CurrentDirection;
		MapEntity mapEntity = GetComponent<MapEntity>();
		Vector2I currentPos = mapEntity.positionOnMap;

		List<Vector2I> availablePos = new List<Vector2I>();
		foreach (Vector2I directionVector in DIRECTION_VECTORS) {
			Vector2I pos = currentPos + directionVector;

			if (LevelMap.IsValidPosition(pos)
			    && directionVector != opposite
			    && MapUtility.GetWaterHeight(pos, LevelMap) > minWaterHeight
			    && pos.DistanceSquare(basePosition) <= maxDistFromCenter * maxDistFromCenter)
			{
				availablePos.Add(directionVector);
			}
		}

		// Reversing is chosen only when no other neighbour qualifies, and the reverse cell is not
		// checked against the water or distance rules.
		return availablePos.Count > 0 ? availablePos[Random.Range(0, availablePos.Count)] : opposite;
	}

	private void UpdatePath()
	{
		Vector2I nextDirection = ChoseNextDirection();

		//Create a new path
		path[0] = path[1];
		path[1] += nextDirection;
	}

	public void UpdateCurrentFishCount(int delta)
	{
		currentFishCount += delta;
		bool activeSprite = delta > 0;

		for (int i = 0; i < Mathf.Abs(delta); i++)
		{
			int spriteIndex = fishRenderer.GetRandomSpriteIndex(!activeSprite);
			fishRenderer.spriteDisplayed[spriteIndex] = activeSprite;
		}

		fishRenderer.UpdateRenderer(Village.Instance.levelMap);
	}
}
}
