/*
 * One saved field, stored as a name and an untyped value.
 */
using System;

namespace Jalmeria.Save
{
    [Serializable]
    public class FieldData
    {
        public string name;
        public object value;
    }
}
