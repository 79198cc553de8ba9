/*
 * Component linking a rendered cell object back to the map entity it belongs to.
 */
namespace Jalmeria.Map {
using UnityEngine;

[DisallowMultipleComponent]
public class CellElement : MonoBehaviour
{
	[SerializeField]
	private MapEntity mapEntity;

	public MapEntity MapEntity
	{
		get
		{
			return this.mapEntity;
		}
		set
		{
			this.mapEntity = value;
		}
	}
}
}
