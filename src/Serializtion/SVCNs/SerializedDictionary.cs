/*
 * Keeps a dictionary's entries in an array of key/value structs that Unity can serialize. Before
 * serialization the entries are copied into that array, and after deserialization the dictionary
 * is rebuilt from it, so the array is the only persisted state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FrameworkNs.Serializtion.SVCNs
{
    [Serializable]
    public class SerializedDictionary<TKey, TValue>
        : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
    {
        [SerializeField]
        protected Item[] items;


        public void Fill(IDictionary<TKey, TValue> dict)
        {
            // A null source leaves the dictionary unchanged, and filling from itself would change
            // nothing.
            if (dict == null || dict == this) return;
            // Using the indexer overwrites existing keys instead of throwing as Add would.
            foreach (var (k, v) in dict) this[k] = v;
        }


        public TValue GetValueSafe(TKey key, TValue defaultValue)
        {
            // TryGetValue throws on a null key, so the default is returned first.
            if (key is null) return defaultValue;
            return TryGetValue(key, out var val) ? val : defaultValue;
        }

        #region Serialization

        #region ISerializationCallbackReceiver

        public virtual void OnBeforeSerialize()
        {
            items = new Item[Count];
            // Starting at -1 means the first entry is written at index 0.
            var i = -1;

            foreach (var (k, v) in this)
            {
                i++;

                items[i] = new Item(k, v);
            }
        }


        public virtual void OnAfterDeserialize()
        {
            // Clearing first means the array alone decides the contents.
            Clear();
            EnsureCapacity(items.Length);

            // With duplicate keys in the array, the last value wins.
            for (var i = 0; i < items.Length; i++) this[items[i].K] = items[i].V;
        }

        #endregion

        /// <summary>
        ///     Struct to help serialize <see cref="KeyValuePair{TKey,TValue}" />.
        /// </summary>
        [Serializable]
        protected struct Item
        {
            /// <summary>
            ///     Parameterized constructor for <see cref="Item" /> struct.
            /// </summary>
            /// <param name="k">The key.</param>
            /// <param name="v">The value.</param>
            public Item(TKey k, TValue v)
            {
                K = k;
                V = v;
            }


            /// <summary>
            ///     Inspector field for key name.
            /// </summary>
            public TKey K;


            /// <summary>
            ///     Inspector field for value object.
            /// </summary>
            public TValue V;
        }

        #endregion
    }
}
