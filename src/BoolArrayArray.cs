/*
 * Builds a grid of width BoolArray rows, each length entries filled with defaultValue, indexed as
 * grid[i][j].
 */
using System;

[Serializable]
public struct BoolArrayArray
{
    public BoolArray[] values;

    public BoolArrayArray(int width = 0, int length = 0, bool defaultValue = false)
    {
        this.values = new BoolArray[width];
        for (int i = 0; i < width; i++)
        {
            values[i] = new BoolArray(length, defaultValue);
        }
    }

	public BoolArray this[int i]
    {
        get { return values[i]; }
        set { values[i] = value; }
    }

    public int Length => values.Length;
}
