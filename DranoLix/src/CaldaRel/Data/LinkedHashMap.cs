/*
 * Values live in a dictionary and keys in a separate list, so Keys enumerates keys in
 * first-insertion order; each mutator below updates both collections together.
 */
using System.Collections.Generic;

namespace CaldaRel.Data
{
    /// <summary> A map whose Keys come back in the order they were first added. </summary>
    public class LinkedHashMap<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> mValues = new Dictionary<TKey, TValue>();
        private readonly List<TKey> mKeys = new List<TKey>();

        public int Count => mKeys.Count;

        public IEnumerable<TKey> Keys => mKeys;

        public TValue this[TKey key]
        {
            get => mValues[key];
            set
            {
                // A new key is appended once; setting an existing key replaces its value but keeps
                // the key's first position.
                if (!mValues.ContainsKey(key)) { mKeys.Add(key); }
                mValues[key] = value;
            }
        }

        public void Add(TKey key, TValue value)
        {
            mValues.Add(key, value);
            mKeys.Add(key);
        }

        public void Clear()
        {
            mValues.Clear();
            mKeys.Clear();
        }
    }
}
