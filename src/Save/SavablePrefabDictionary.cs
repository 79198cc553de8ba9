/*
 * Component mapping prefab ids to prefabs, used to turn saved prefab ids back into prefabs;
 * GetPrefab indexes the dictionary directly with the id.
 */
using System;
using UnityEngine;

namespace Jalmeria.Save
{
    [DisallowMultipleComponent]
    public class SavablePrefabDictionary : MonoBehaviour
    {
        public DictionaryOfStringAndGameObject prefabDictionary;

        public GameObject GetPrefab(string id)
        {
            return prefabDictionary[id];
        } 
        
        [Serializable]
        public class DictionaryOfStringAndGameObject : SerializableDictionary<string,GameObject>{}
    }
}
