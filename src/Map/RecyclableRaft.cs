/*
 * Unity component that declares no members of its own.
 */
using UnityEngine;

namespace Jalmeria.Map
{
    public class RecyclableRaft : MonoBehaviour
    {
    }
}
