/*
 * Saved form of one component: its index, its type and its fields; the field list starts out
 * empty.
 */
using System;
using System.Collections.Generic;

namespace Jalmeria.Save
{
    [Serializable]
    public class ComponentData
    {
        public int index;
        public Type componentType;
        public List<FieldData> fieldDatas;

        public ComponentData()
        {
            fieldDatas = new List<FieldData>();
        }
    }
}
