/*
 * Empty component with no members, usable only as a presence marker.
 */
using UnityEngine;

namespace Jalmeria.Map
{
    public class WalkableGround : MonoBehaviour
    {
    }
}
