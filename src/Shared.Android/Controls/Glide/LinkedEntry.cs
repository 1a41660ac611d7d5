/*
 * Node of the circular list in GroupedLinkedMap holding one key's values; a new node links to
 * itself, and the parameterless form with a default key serves as the sentinel.
 */
using System.Collections.Generic;

namespace Shared.Android.Controls.Glide
{
    // Tracks a list of Vs for a given K
    public class LinkedEntry<K, V> where K : class, IPoolable where V : class
    {
        #region Public API

        public LinkedEntry() : this(default(K))
        { }

        public LinkedEntry(K key)
        {
            this.Next = this.Prev = this;
            this.Key = key;
        }

        public readonly K Key;  // NOTE need to be readonly
        public LinkedEntry<K, V> Next;
        public LinkedEntry<K, V> Prev;

        /// <summary>
        /// Pops from the end, so within a group the most recently added value comes back first;
        /// returns null when the group is empty or has no list yet.
        /// </summary>
        public V RemoveLast()
        {
            var valueSize = Size();
            if (valueSize > 0)
            {
                var value = values[valueSize - 1];
                values.RemoveAt(valueSize - 1);
                return value;
            }

            return null;
        }

        public int Size()
        {
            if (values == null)
            {
                return 0;
            }
            return values.Count;
        }

        public void Add(V value)
        {
            // The list is created on the first Add, so the sentinel and groups that never received
            // a value carry none.
            if (values == null)
            {
                values = new List<V>();
            }
            values.Add(value);
        }
            
        #endregion

        #region Implementation

        private List<V> values;

        #endregion
    }
}
