/*
 * Builds an empty square level map from a prefab and runs a map generator over it as a coroutine.
 * CreateLevelMap has to run first so that the map has its cells. GenerateMap then hands the map
 * and the global seed to the generator. In survival mode only, it applies the new-game parameters
 * before and after generation and moves the calendar to the chosen starting season.
 */
using System.Collections;
using Jalmeria.Map;
using Jalmeria.Save;
using UnityEngine;

namespace Jalmeria.ProcGen
{
    public class ProcGenManager : MonoBehaviour
    {
        public LevelMap levelMapPrefab;
        public MapCell emptyMapCellPrefab;

        public int defaultSize = 64;

        public LevelMap CreateLevelMap(int size = -1)
        {
            LevelMap levelMap = Instantiate(levelMapPrefab);
            levelMap.name = "Level Map";
            // A size of -1 selects defaultSize, so CreateLevelMap() builds a 64 by 64 grid unless
            // the inspector changes it.
            InitLevelMap(levelMap, size == -1 ? defaultSize : size);
            return levelMap;
        }

        public IEnumerator GenerateMap(LevelMap levelMap, MapGenerator mapGenerator)
        {
            NewSurvivalGameParameters procGenParameters = null;
            if (LevelController.Instance.GameMode == GameConstants.GameMode.Survival)
            {
                procGenParameters = GlobalControl.Instance.newSurvivalGameParameters;
            }
            mapGenerator.levelMap = levelMap;
            mapGenerator.seed = GlobalControl.Instance.seed;
            if (LevelController.Instance.GameMode == GameConstants.GameMode.Survival)
            {
                // The pre-generation settings must reach the generator before Generate starts, so
                // that they shape this run; the post-generation settings need the level data that
                // the run produces.
                procGenParameters.PreMapGenApply(mapGenerator);
            }
            yield return mapGenerator.Generate();
            if (LevelController.Instance.GameMode == GameConstants.GameMode.Survival)
            {
                procGenParameters.PostMapGenApply(LevelController.Instance.currentLevelData);
                // Both turn and firstTurnNumber start at the season's start day, and the offset
                // stores that day negated; for example, a start day of 90 gives an offset of -90.
                levelMap.calendar.turn = levelMap.calendar.firstTurnNumber = levelMap.climate.GetSeasonStartDay(procGenParameters.startSeason);
                levelMap.calendar.displayOffset = -levelMap.calendar.firstTurnNumber;
            }
            yield break;
        }

        private void InitLevelMap(LevelMap levelMap, int size)
        {
            levelMap.size = size;
            // Cells are grouped under one child object per column i, and each cell is initialised
            // with coordinates (i, j) and a third value of 0.
            for (int i = 0; i < size; i++)
            {
                GameObject column = new GameObject("Column " + i);
                column.transform.SetParent(levelMap.Cells);
                for (int j = 0; j < size; j++)
                {
                    MapCell mapCell = Instantiate(emptyMapCellPrefab);
                    mapCell.name = "Cell " + i + ", " + j;
                    mapCell.transform.SetParent(column.transform, false);
                    mapCell.Init(i, j, 0);
                }
            }
        }
    }
}
