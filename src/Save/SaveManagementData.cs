using Jalmeria;
using Jalmeria.Map;
using UnityEngine;

namespace Jalmeria.Save
{
    /// <summary>
    /// Provides the informations needed in the save process.
    /// </summary>
    [DisallowMultipleComponent]
    public class SaveManagementData : MonoBehaviour
    {
        public string[] savablePrefabDirectories = null;
        /// <summary>
        /// Hidden in the Inspector but still public, so Unity keeps serializing it.
        /// </summary>
        [HideInInspector]
        public int idCount = 0;
    }
}
