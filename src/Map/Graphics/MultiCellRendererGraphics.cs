/*
 * Maintains a grid of child objects: columns sit under this transform and cells under each column.
 * Each cell holds one child carrying a SpriteRenderer and a MultiCellRendererGraphicsSprite.
 * Setting Width or Height, clamped at zero, creates or destroys children to match. CleanTransforms
 * lays the cells out on an isometric diamond.
 */
namespace Jalmeria.Map.Graphics {
using UnityEngine;

public class MultiCellRendererGraphics : MonoBehaviour
{
	public int Width
	{
		get
		{
			return transform.childCount;
		}
		set
		{
			int finalWidth = Mathf.Max(0, value);
			while (transform.childCount > finalWidth)
			{
				// DestroyImmediate removes the child at once, so childCount shrinks within the
				// loop.
				DestroyImmediate(transform.GetChild(transform.childCount - 1).gameObject);
			}

			while (transform.childCount < finalWidth)
			{
				GameObject go = new GameObject("Column " + transform.childCount);
				go.transform.SetParent(transform);
				ValidateColumn(go, transform.childCount - 1, Height);
			}
		}
	}

	public int Height
	{
		// Height is read from column 0, so it is 0 when there are no columns.
		get
		{
			//Every column has the same size
			return Width == 0 ? 0 : transform.GetChild(0).childCount;
		}
		set
		{
			int finalHeight = Mathf.Max(0, value);
			for (int i = 0; i < Width; i++)
			{
				var column = transform.GetChild(i).gameObject;
				ValidateColumn(column, i, finalHeight);
			}
		}
	}

	private void ValidateColumn(GameObject column, int columnIndex, int height)
	{
		while (column.transform.childCount > height)
		{
			DestroyImmediate(column.transform.GetChild(column.transform.childCount - 1).gameObject);
		}

		while (column.transform.childCount < height)
		{
			GameObject go = new GameObject("Cell " + columnIndex + ", " + column.transform.childCount);
			go.transform.SetParent(column.transform);
			GameObject child = new GameObject("Sprite");
			child.AddComponent<SpriteRenderer>();
			child.AddComponent<MultiCellRendererGraphicsSprite>();
			child.transform.SetParent(go.transform);
		}
	}

	public GameObject GetCell(int i, int j)
	{
		return transform.GetChild(i).GetChild(j).gameObject;
	}

	public void CleanTransforms()
	{
		for (int i = 0; i < Width; i++)
		{
			transform.GetChild(i).localPosition = new Vector3(0, 0);
			for (int j = 0; j < Height; j++)
			{
				GetCell(i, j).transform.localPosition = (Vector3)GetLocalPosition(i, j);
			}
		}
	}

	private Vector2 GetLocalPosition(int i, int j)
	{
		// Each step in i moves half a cell right and down, and each step in j moves half a cell
		// left and down; e.g. (1,0) sits at (CELL_WIDTH/2, -CELL_HEIGHT/2).
		return new Vector2((i - j) * MapCell.CELL_WIDTH / 2f, -(i + j) * MapCell.CELL_HEIGHT / 2f);
	}

	public MultiCellRendererGraphicsSprite[] GetSprites(int i, int j)
	{
		return GetCell(i, j).GetComponentsInChildren<MultiCellRendererGraphicsSprite>();
	}
}
}
