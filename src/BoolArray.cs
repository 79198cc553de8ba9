/*
 * Wraps a bool[] in a serializable struct so that jagged bool arrays can be stored as arrays of
 * these wrappers. Static helpers copy between bool[][] and BoolArray[] element by element. Because
 * it is a struct holding an array reference, copies of it share the same values array.
 */
using System;

[Serializable]
public struct BoolArray
{
    public bool[] values;

    public BoolArray(int size = 0, bool defaultValue = false)
    {
        this.values = Jalmeria.Utility.InitArray(size, defaultValue);
    }

	public bool this[int i]
    {
        get { return values[i]; }
        set { values[i] = value; }
    }

    public int Length => values.Length;

	public static BoolArray[] RealArrayToFakeArray(bool[][] realArray)
    {
        BoolArray[] fakeArray = new BoolArray[realArray.Length];

		for (int i = 0; i < fakeArray.Length; i++)
        {
            // Each row gets its own new array of its own length, so ragged rows are kept and the
            // result shares no storage with the input.
            fakeArray[i] = new BoolArray {values = new bool[realArray[i].Length]};

			for (int j = 0; j < fakeArray[i].Length; j++)
            {
                fakeArray[i][j] = realArray[i][j];
            }
        }

		return fakeArray;
    }

	public static bool[][] FakeArrayToRealArray(BoolArray[] fakeArray)
    {
        bool[][] realArray = new bool[fakeArray.Length][];

		for (int i = 0; i < realArray.Length; i++)
        {
            realArray[i] = new bool[fakeArray[i].Length];

			for (int j = 0; j < realArray[i].Length; j++)
            {
                realArray[i][j] = fakeArray[i][j];
            }
        }

		return realArray;
    }
}
