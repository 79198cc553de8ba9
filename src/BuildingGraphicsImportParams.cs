using Jalmeria.Map.Physics;
using UnityEngine;

namespace Jalmeria
{
    public class BuildingGraphicsImportParams : MonoBehaviour
    {
        public PhysicsModel physicsModel;
        public int dx;
        public int dy;
        /// <summary>
        /// One z index per image.
        /// </summary>
        public float[] zIndices;                    // Permits to set the zIndex of the different images
        public int chosenSpriteIndex;               // Used in the spriteRenderer
        public string animationFolder;
    }
}
