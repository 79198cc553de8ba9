/*
 * Empty abstract base component for graphics drawn on the map.
 */
using UnityEngine;

namespace Jalmeria.Map.Graphics {
    public abstract class UIOnMapGraphics : MonoBehaviour {
    }
}
