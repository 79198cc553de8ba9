/*
 * Exposes this entity's required TerrainRenderer to other code.
 */
using Jalmeria.Map.Renderer;
using UnityEngine;

namespace Jalmeria.Map
{
    [RequireComponent(typeof(TerrainRenderer))]
    public class Terrain : MonoBehaviour
    {
        public TerrainRenderer terrainRenderer;
    }
}
