/*
 * Serializable int array wrapper that lets Unity store a jagged int[][] as an array of structs.
 * The constructor fills values through Utility.InitArray, and the two static methods copy element
 * by element between the jagged and wrapped forms.
 */
using UnityEngine;
using Jalmeria;

[System.Serializable]
public struct IntArray
{
	public int[] values;

	public IntArray(int size = 0, int defaultValue = 0)
	{
		this.values = Jalmeria.Utility.InitArray(size, defaultValue);
	}

	public int this[int i]
	{
		get
		{
			return values[i];
		}
		set
		{
			values[i] = value;
		}
	}

	public int Length
	{
		get
		{
			return values.Length;
		}
	}

	public static IntArray[] RealArrayToFakeArray(int[][] realArray)
	{
		IntArray[] res = new IntArray[realArray.Length];
		for (int i = 0; i < res.Length; i ++)
		{
			// A zero-initialized struct holds a null values array, so values is assigned before
			// Length or the indexer is used.
			res[i] = new IntArray();
			res[i].values = new int[realArray[i].Length];
			for (int j = 0; j < res[i].Length; j ++)
			{
				res[i][j] = realArray[i][j];
			}
		}
		return res;
	}

	public static int[][] FakeArrayToRealArray(IntArray[] fakeArray)
	{
		int[][] res = new int[fakeArray.Length][];
		for (int i = 0; i < res.Length; i ++)
		{
			res[i] = new int[fakeArray[i].Length];
			for (int j = 0; j < res[i].Length; j ++)
			{
				res[i][j] = fakeArray[i][j];
			}
		}
		return res;
	}
}
