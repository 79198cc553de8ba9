/*
 * Moves a map entity along a list of waypoints one cell at a time while sliding its rendered cell
 * elements smoothly between cells. Waypoints are absolute, or offsets from basePosition when
 * useRelativePath is set. Each frame, Update turns speed into fractional progress and commits
 * whole-cell steps through UpdatePosition, which moves the entity's registration in the parent
 * LevelMap. It then offsets the cached CellElement transforms by the leftover fraction. Reaching a
 * section's end cell calls CurrentSectionFinished, and nothing moves until Go is called, directly
 * or through goOnStart.
 */
namespace Jalmeria.Map.Animation {
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Jalmeria.Village;
using Jalmeria.Attribute;
using Jalmeria.UI;
using Jalmeria.Map.Renderer;

[DisallowMultipleComponent]
public class MovingOnWater : MonoBehaviour
{
	public delegate void OnDestinationReached();
	public delegate void OnPositionUpdated();

	/// <summary>
	/// Section i runs from path[i] to path[i+1]; the section starting at the last point wraps back
	/// to path[0].
	/// </summary>
	public Vector2I[] path;
	public bool loop;
	public bool skippable;

	public UnityEvent onDestinationReached;
	[FieldToSave]
	public int currentSectionIndex;

	public MapEntityRenderer rendererToUpdate;

	[FieldToSave]
	public Vector2I basePosition;

	/// <summary>
	/// Awake copies the entity's current cell into basePosition only while this is true, then
	/// clears it, so a stored false keeps the stored base.
	/// </summary>
	[FieldToSave]
	public bool autosetBasePosition = true;

	private LevelMap levelMap;
	private MapEntity mapEntity;

	public bool useRelativePath;

	public bool goOnStart = false;
	public float speed;
	public bool overWater = false;
	/// <summary>
	/// Extra fraction of a cell that progress must pass before the logical cell changes; both loops
	/// in Update use it.
	/// </summary>
	public float switchCellDelta;
	[FMODUnity.EventRef] public string movingSound;

	private FMOD.Studio.EventInstance movingSoundInstance;
	/// <summary>
	/// Progress through the current cell, measured in cells; Go seeds it with a random value
	/// between 0 and 1.
	/// </summary>
	private float travelledDistance;

	private bool going;

	/// <summary>
	/// Flattened cache of the renderer's cell elements; left empty while the entity is off the map.
	/// </summary>
	private List<CellElement> cellElements;

	private bool currentPositionValid = true;

	public OnDestinationReached destinationReachedListeners;
	public OnPositionUpdated positionUpdatedListeners;
	public bool keepSameSprites;

	public Vector2I CurrentDirection
	{
		get
		{
			Vector2I direction = CurrentSectionEnd - CurrentSectionStart;

			if (direction.MagnitudeSquare() != 0)
			{
				direction.Normalize();
			}

			return direction;
		}
	}

	public Vector2I CurrentSectionStart
	{
		get
		{
			return this.useRelativePath ? (path[currentSectionIndex] + basePosition) : path[currentSectionIndex];
		}
	}

	public Vector2I CurrentSectionEnd
	{
		get
		{
			return useRelativePath ?
				((currentSectionIndex == path.Length - 1) ?
					path[0] + basePosition : path[currentSectionIndex + 1] + basePosition) :
				(currentSectionIndex == path.Length - 1 ?
					path[0] : path[currentSectionIndex + 1]);
		}
	}

	protected virtual void Awake()
	{
		mapEntity = GetComponent<MapEntity>();

		if (autosetBasePosition)
		{
			basePosition = mapEntity.positionOnMap;
			autosetBasePosition = false;
		}
	}

	protected virtual void Start()
	{
		if (goOnStart)
		{
			Go();
		}
	}

	void Update()
	{
		if (Village.Instance != null && !Village.Instance.run)
		{
			return;
		}

		if (!going)
		{
			return;
		}

		Vector2I direction = CurrentDirection;

		if (direction.MagnitudeSquare() <= 0)
		{
			return;
		}

		if (cellElements == null || cellElements.Count == 0)
		{
			UpdateCellElements();
		}

		if (!loop)
		{
			// A skippable one-shot path jumps to its final waypoint on Cancel and finishes at
			// once.
			if (skippable)
			{
				if (RebindableInput.GetKeyDown("Cancel"))
				{
					UIManager.Instance.cancelPressedThisFrame = true;
					UpdatePosition(useRelativePath ? path[path.Length - 1] + basePosition : path[path.Length - 1]);
					if (MainCamera.Instance.FollowedMapEntity == this.mapEntity)
					{
						MainCamera.Instance.Center(MainCamera.GetEntityTransform(GetComponent<MapEntity>()));
					}
					DestinationReached();
					return;
				}
			}
		}

		Vector2I endSection = CurrentSectionEnd;
		Vector2 xycellDeltaPos = MapUtility.CellPositionToTransformPosition(direction.x, direction.y);

		bool positiveDirection = direction.x > 0 || direction.y > 0;

		// In the first branch progress grows, the cell changes after passing 1 + switchCellDelta,
		// and sprites are offset forward; e.g. speed 2, switchCellDelta 0.2, progress 0.9 and a
		// 0.2 s frame give 1.3, so one step leaves 0.3. In the else branch progress shrinks, the
		// cell steps ahead once progress falls below switchCellDelta, and sprites are pulled back
		// by the remainder.
		if (!overWater && positiveDirection || overWater && !positiveDirection)
		{
			travelledDistance += (Time.deltaTime * speed);

			while (travelledDistance >= 1f + switchCellDelta)
			{
				travelledDistance -= 1f;
				UpdatePosition(mapEntity.positionOnMap + direction);
				if (mapEntity.positionOnMap.Equals(endSection))
				{
					travelledDistance = 0;
					CurrentSectionFinished();
				}

			}
			SetCellElementsPosition(travelledDistance * xycellDeltaPos);
		}
		else
		{
			travelledDistance -= (Time.deltaTime * speed);

			while (travelledDistance < switchCellDelta)
			{
				// Checked before stepping so the entity stops on the end cell; the break is needed
				// because zeroed progress stays below a positive switchCellDelta and the loop
				// would never end.
				if (mapEntity.positionOnMap.Equals(endSection))
				{
					travelledDistance = 0;
					CurrentSectionFinished();
					break;
				}
				else
				{
					travelledDistance += 1;
					UpdatePosition(mapEntity.positionOnMap + direction);
				}
			}

			SetCellElementsPosition(-travelledDistance * xycellDeltaPos);
		}

	}

	protected virtual void CurrentSectionFinished()
	{
		currentSectionIndex++;
		// One-shot paths stop when the index reaches the last waypoint, so the wrap-around section
		// is only travelled when looping; e.g. 3 waypoints finish after sections 0 and 1.
		if (!loop && currentSectionIndex == path.Length - 1)
		{
			DestinationReached();
		}
		else if (currentSectionIndex == path.Length)
		{
			currentSectionIndex = 0;
		}

		if (rendererToUpdate != null && currentPositionValid)
		{
			rendererToUpdate.UpdateRenderer(LevelMap);
		}
	}

	private void SetCellElementsPosition(Vector2 position)
	{
		for (int i = 0; i < cellElements.Count; i++)
		{
			cellElements[i].transform.localPosition = position;
		}
	}

	private void DestinationReached()
	{
		travelledDistance = 0;
		going = false;
		if (movingSound != string.Empty)
		{
			movingSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		}

		onDestinationReached.Invoke();

		if (destinationReachedListeners != null)
		{
			destinationReachedListeners();
		}
	}

	//Every time the position is updated, the previous position is considered free
	private void UpdatePosition(Vector2I newPos)
	{
		bool newPositionValid = LevelMap.IsValidPosition(newPos);

		// When keeping sprites and both cells are on the map, LevelMap moves the entity in place.
		// Otherwise the entity is removed from its old cell if registered and re-added only if the
		// new cell is valid, and the element cache is rebuilt.
		if (keepSameSprites && currentPositionValid && newPositionValid)
		{
			LevelMap.ChangeMovingEntityPosKeepingSprites(mapEntity, newPos);
			mapEntity.GetComponent<MapEntityRenderer>().UpdateSprites(LevelMap);
		}
		else
		{
			if (currentPositionValid)
			{
				LevelMap.RemoveEntity(mapEntity, false);
			}
			mapEntity.positionOnMap = newPos;
			currentPositionValid = newPositionValid;
			if (currentPositionValid)
			{
				LevelMap.AddEntity(mapEntity, false);
			}
			UpdateCellElements();
		}

		if(positionUpdatedListeners != null)
		{
			positionUpdatedListeners();
		}
	}

	public void Go()
	{
		if (movingSound != string.Empty)
		{
			movingSoundInstance = FMODUnity.RuntimeManager.CreateInstance(movingSound);
			movingSoundInstance.start();
		}

		going = true;
		travelledDistance = UnityEngine.Random.Range(0f, 1f);
		UpdateCellElements();
	}

	private void UpdateCellElements()
	{
		if (cellElements == null)
		{
			cellElements = new List<CellElement>();
		}
		else
		{
			cellElements.Clear();
		}

		if (currentPositionValid)
		{
			CellElement[][] elements = this.GetComponent<MapEntityRenderer>().GetCellElements(LevelMap);

			for (int i = 0; i < elements.Length; i++)
			{
				for (int j = 0; j < elements[i].Length; j++)
				{
					cellElements.Add(elements[i][j]);
				}
			}
		}
	}

	protected LevelMap LevelMap
	{
		get
		{
			if (levelMap == null)
			{
				levelMap = GetComponentInParent<LevelMap>();
			}
			return levelMap;
		}
	}
	public void SetSimplePath(Vector2I startPos, Vector2I endPos)
	{
		path = new[] { startPos, endPos };
	}

	/// <summary>
	/// Keeps progress and section index, and fires no arrival listeners.
	/// </summary>
	public void Stop()
	{
		going = false;
		if (movingSound != string.Empty)
		{
			movingSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		}
	}

}
}
