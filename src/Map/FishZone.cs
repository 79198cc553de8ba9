/*
 * Map entity that owns one roaming Fish spawned at its centre cell and tracks how many fish
 * remain. ConsumeOne lowers the count and removes the Fish from the map when it reaches zero.
 * Replenish respawns a missing Fish with a count of one, or refills an existing one to
 * maxFishCount.
 */
namespace Jalmeria.Map {
using UnityEngine;
using Jalmeria.Attribute;

public class FishZone : MapEntity
{
    public Fish fishEntityPrefab;
    [FieldToSave]
    public Fish fish;
    public ItemOnMap fishedItem;

    public override void OnInit(LevelMap levelMap)
    {
        SpawnFish(levelMap);
    }

    private void SpawnFish(LevelMap levelMap)
    {
        fish = Instantiate(fishEntityPrefab);
        fish.name = fishEntityPrefab.name;
        fish.basePosition = CenterPos;
        MapEntity fishEntity = fish.GetComponent<MapEntity>();
        fishEntity.positionOnMap = fish.basePosition;
        fish.fishRenderer.OnInit();
        levelMap.AddEntity(fishEntity);
    }

    public int CurrentFishQuantity { get { return fish == null ? 0 : fish.currentFishCount; } }

    public void ConsumeOne(LevelMap levelMap)
    {
        fish.UpdateCurrentFishCount(-1);

        if (fish.currentFishCount > 0)
        {
            fish.fishRenderer.UpdateRenderer(levelMap);
        }
        else
        {
            levelMap.RemoveEntity(fish.GetComponent<MapEntity>());
            fish = null;
        }
    }

    public void Replenish(LevelMap levelMap)
    {
        int delta;

        if (fish == null)
        {
            SpawnFish(levelMap);
            // A fresh Fish starts with its prefab count, so this delta brings it to exactly one;
            // e.g. a prefab count of 3 gives a delta of -2.
            delta = 1 - fish.currentFishCount;
        }
        else
        {
            delta = fish.maxFishCount - fish.currentFishCount;
        }

        if (delta != 0)
        {
            fish.UpdateCurrentFishCount(delta);
            fish.fishRenderer.UpdateRenderer(levelMap);
        }
    }
}
}
