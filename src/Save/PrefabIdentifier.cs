using UnityEngine;

namespace Jalmeria.Save
{
    /// <summary>
    /// The stable id of a prefab, under which saves refer to it and find it back in the
    /// SavablePrefabDictionary; instances keep their prefab's id.
    /// </summary>
    [DisallowMultipleComponent]
    public class PrefabIdentifier : MonoBehaviour
    {
        public string id;
    }
}
