using System;
using System.Collections.Generic;

namespace Jalmeria.Save
{
    /// <summary>
    /// A dictionary kept as two parallel lists, which Unity and the BinaryFormatter both serialize
    /// as plain fields; lookups go through an index rebuilt whenever the lists changed size.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue>
    {
        public List<TKey> keys = new List<TKey>();
        public List<TValue> values = new List<TValue>();

        [NonSerialized]
        private Dictionary<TKey, int> index;

        /// <summary>
        /// Throws KeyNotFoundException for an unknown key; setting adds the key or replaces its value.
        /// </summary>
        public TValue this[TKey key]
        {
            get
            {
                return values[Index[key]];
            }
            set
            {
                if (Index.TryGetValue(key, out int i))
                {
                    values[i] = value;
                }
                else
                {
                    keys.Add(key);
                    values.Add(value);
                }
            }
        }

        private Dictionary<TKey, int> Index
        {
            get
            {
                if (index == null || index.Count != keys.Count)
                {
                    index = new Dictionary<TKey, int>();
                    for (int i = 0; i < keys.Count; i++)
                    {
                        index[keys[i]] = i;
                    }
                }
                return index;
            }
        }
    }
}
