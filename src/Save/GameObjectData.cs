/*
 * Saved form of a game object, holding its id, name, prefab id, component data and child objects
 * as a tree. The component list starts empty, but children starts as null.
 */
using System;
using System.Collections.Generic;

namespace Jalmeria.Save
{
    [Serializable]
    public class GameObjectData
    {
        public int id;
        public string name;
        public string prefabId;
        public List<ComponentData> componentDatas;
        public GameObjectData[] children;

        public GameObjectData()
        {
            componentDatas = new List<ComponentData>();
        }
    }
}
