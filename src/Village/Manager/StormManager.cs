/*
 * Spawns floating crates after a storm when the level has crate contents. Each crate starts at the
 * entry of a random raft route, follows a simple water path to its target, and keeps its
 * Recyclable component disabled until the destination is reached.
 */
using Jalmeria.Map;
using Jalmeria.Map.Animation;
using Jalmeria.Recipe;
using Jalmeria.Storm;
using System;
using UnityEngine;
using UnityEngine.Events;
namespace Jalmeria.Village.Manager
{
    public class StormManager : MonoBehaviour
    {
        public FloatingCrate floatingCratePrefab;

        public void GenerateCrates(AbstractStorm storm)
        {
            if (LevelController.Instance.currentLevelData.crateContentList != null
                && storm.cratesProbability > 0)
            {

                int cratesToGenerate = Mathf.FloorToInt(storm.cratesProbability);
                // cratesProbability splits into a guaranteed whole part and a chance of one more:
                // 2.3 gives 2 crates, plus a third 30% of the time.
                cratesToGenerate += UnityEngine.Random.Range(0f, 1f) < (storm.cratesProbability % 1) ? 1 : 0;
                for (int i = 0; i < cratesToGenerate; i++)
                {
                    FloatingCrate floatingCrate = GameObject.Instantiate<FloatingCrate>(floatingCratePrefab);
                    floatingCrate.name = floatingCratePrefab.name;
                    StartCrateArrival(floatingCrate.GetComponent<MapEntity>());
                }
            }
        }

        private void StartCrateArrival(MapEntity mapEntity)
        {
            mapEntity.GetComponent<Recyclable>().enabled = false;
            Vector2I entryPos;
            Vector2I targetPos;
            LevelController.Instance.GetRandomRaftRoute(mapEntity, out entryPos, out targetPos);
            mapEntity.positionOnMap = entryPos;
            MovingOnWater movingOnWater = mapEntity.GetComponent<MovingOnWater>();
            movingOnWater.SetSimplePath(entryPos, targetPos);
            // The listener captures this crate, so each crate re-enables only its own Recyclable.
            movingOnWater.onDestinationReached.AddListener(() => OnCrateDestinationReached(mapEntity));
            Village.Instance.levelMap.AddEntity(mapEntity, true, true);
            movingOnWater.Go();
        }

        private void OnCrateDestinationReached(MapEntity mapEntity)
        {
            mapEntity.GetComponent<Recyclable>().enabled = true;
        }
    }
}
