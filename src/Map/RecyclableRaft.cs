using Jalmeria.Building.Resources;
using Jalmeria.Inventory;
using Jalmeria.Map.Service;
using UnityEngine;

namespace Jalmeria.Map
{
    /// <summary>
    /// Empty marker component.
    /// </summary>
    public class RecyclableRaft : MonoBehaviour
    {
    }
}
