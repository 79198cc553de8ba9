/*
 * Removes the map entity of the enclosing CellElement from the village's level map.
 */
namespace Jalmeria.Map {
using UnityEngine;
using Jalmeria.Village;

public class CritterDestroyer : MonoBehaviour
{

    //on animation end
    public void DestroyCritter()
    {
        Village.Instance.levelMap.RemoveEntity(GetComponentInParent<CellElement>().MapEntity);
    }

}
}
