/*
 * Generates a square integer heightmap with the diamond-square algorithm, optionally seeded so a
 * given seed repeats its result. The four corners are set first. Each pass then sets square
 * centres and edge midpoints to an average of their neighbours plus a random offset within plus or
 * minus d, and halves the spacing. Cells with a predefined height take that value instead. The
 * index arithmetic lands on whole cells for sizes of the form 2^n + 1, such as 17 or 65.
 */
namespace Jalmeria.Map {
using System;
using UnityEngine;

public class DiamondShapeUtility 
{
    private static float DhRandom(float dh)
    {
        return UnityEngine.Random.Range(-dh, dh);
    }

    /*
     * Diamond-square terrain generation.
     * preDefinedHeighs are the heights that have to be respected. (for example rivers and mountains). Use null in an index if there
     * is not a predefined height
     */
    public static int[][] GetDiamondShapeHeightMap(int size, float dhi, int scale, int? seed, int?[][] preDefinedHeights)
    {
        // Seeding resets Unity's global random state, which also affects every later Random call
        // elsewhere.
        if (seed.HasValue)
            UnityEngine.Random.InitState(seed.Value);

        int[][] terrain = new int[size][];
        for (int i = 0; i < size; i++)
        {
            terrain[i] = new int[size];
        }

        initTerrainArray(terrain, preDefinedHeights, dhi, 0, 0);
        initTerrainArray(terrain, preDefinedHeights, dhi, size-1, 0);
        initTerrainArray(terrain, preDefinedHeights, dhi, size-1, size -1);
        initTerrainArray(terrain, preDefinedHeights, dhi, 0, size-1);

        // d is the current roughness, and dist is the spacing between already-known points,
        // starting at the full edge length.
        float d = dhi;
        int dist = size - 1;

        do
        {
            //DIAMOND STEP
            for (int i = dist / 2; i < size; i += dist)
            {
                for (int j = dist / 2; j < size; j += dist)
                {
                    //Check predefined heights
                    if (preDefinedHeights != null && preDefinedHeights[i][j] != null)
                    {
                        terrain[i][j] = preDefinedHeights[i][j].Value;
                        continue;
                    }

                    // Averages the four diagonal corners at plus or minus dist/2; e.g. with size 5
                    // and dist 4, [2][2] is set from the four map corners.
                    terrain[i][j] = (int)((terrain[i - dist / 2][j - dist / 2]
                        + terrain[i + dist / 2][j - dist / 2]
                        + terrain[i + dist / 2][j + dist / 2]
                        + terrain[i - dist / 2][j + dist / 2]) / 4 + DhRandom(d));
                }
            }

            
            // Rows alternate so only edge midpoints are visited: e.g. with size 5 and dist 4, row
            // 0 sets column 2, row 2 sets columns 0 and 4, and row 4 sets column 2.
            bool moveRight = true;
            //SQUARE STEP
            for (int i = 0; i < size; i += dist / 2)
            {
                //Align the for loops indexes to go one delta up or to the right each time
                for (int j = (moveRight ? (dist / 2) : 0); j < (moveRight ? size - 1 : size); j += dist)
                {
                    // Border points have only three in-range neighbours, so the sum is divided by
                    // the number actually found.
                    int currentHeightAverage = 0;
                    int currentPointsAveraged = 0;
                    if (i - dist / 2 >= 0)
                    {
                        currentHeightAverage += terrain[i - dist / 2][j];
                        currentPointsAveraged++;
                    }
                    if (j - dist / 2 >= 0)
                    {
                        currentHeightAverage += terrain[i][j - dist / 2];
                        currentPointsAveraged++;
                    }
                    if (i + dist / 2 <= size - 1)
                    {
                        currentHeightAverage += terrain[i + dist / 2][j];
                        currentPointsAveraged++;
                    }
                    if (j + dist / 2 <= size - 1)
                    {
                        currentHeightAverage += terrain[i][j + dist / 2];
                        currentPointsAveraged++;
                    }

                    //Check predefined heights
                    if (preDefinedHeights != null && preDefinedHeights[i][j] != null)
                    {
                        terrain[i][j] = preDefinedHeights[i][j].Value;
                        continue;
                    }

                    // Integer division truncates the average before the random offset is added,
                    // and the cast truncates the sum again.
                    terrain[i][j] = (int)(currentHeightAverage / currentPointsAveraged + DhRandom(d));
                }
                moveRight = !moveRight;
            }

            // Roughness halves only once spacing drops below (size - 1) / scale; e.g. with size 65
            // and scale 4, the threshold is 16, so d first halves when dist goes from 16 to 8.
            dist /= 2;
            if (dist < (size - 1) / scale)
                d /= 2;
        }
        while (dist >= 2);

        return terrain;
    }

    /// <summary>
    /// Sets one corner to its predefined height or to a random value between -dhi and dhi truncated
    /// to an int.
    /// </summary>
    private static void initTerrainArray(int[][] terrain, int?[][] preDefinedHeights, float dhi, int i, int j)
    {
        terrain[i][j] = preDefinedHeights != null && preDefinedHeights[i][j] != null ? preDefinedHeights[i][j].Value : (int)DhRandom(dhi);
    }
}
}
