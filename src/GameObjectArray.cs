/*
 * Wraps a GameObject array in a serializable struct so that a jagged GameObject[][] can be stored
 * by Unity as an array of these structs, because Unity does not serialize jagged arrays directly.
 * The two static methods convert between the forms, building new arrays while sharing the
 * GameObject references.
 */
using UnityEngine;

[System.Serializable]
public struct GameObjectArray
{
	public GameObject[] values;

	public GameObject this[int i]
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

	public static GameObjectArray[] RealArrayToFakeArray(GameObject[][] realArray)
	{
		GameObjectArray[] res = new GameObjectArray[realArray.Length];
		for (int i = 0; i < res.Length; i ++)
		{
			res[i] = new GameObjectArray();
			res[i].values = new GameObject[realArray[i].Length];
			for (int j = 0; j < res[i].Length; j ++)
			{
				res[i][j] = realArray[i][j];
			}
		}
		return res;
	}

	public static GameObject[][] FakeArrayToRealArray(GameObjectArray[] fakeArray)
	{
		GameObject[][] res = new GameObject[fakeArray.Length][];
		for (int i = 0; i < res.Length; i ++)
		{
			res[i] = new GameObject[fakeArray[i].Length];
			for (int j = 0; j < res[i].Length; j ++)
			{
				res[i][j] = fakeArray[i][j];
			}
		}
		return res;
	}
}
