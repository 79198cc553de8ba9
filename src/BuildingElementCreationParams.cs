using UnityEngine;

namespace Jalmeria
{
    public class BuildingElementCreationParams : MonoBehaviour
    {
        /// <summary>
        /// Relative coordinates from the origin element.
        /// </summary>
        public int[] di;       // relative coords where to create the other building elements compared to the origin 
        public string[] entityFolders = null;
    }
}
