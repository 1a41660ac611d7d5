/*
 * A bounded map that evicts the least recently used key. Values live in a dictionary, and keys
 * live in a linked list with the most recently used key first. Get and Put move a key to the
 * front, and Put evicts the last key when the map is full. The methods that change contents or
 * order lock on the instance. CacheTimeSpan is a separate plain data holder.
 */
using System;
using System.Collections.Generic;

namespace Shared.Core.Infrastructure.Caching
{
    public class CacheTimeSpan
    {
        public TimeSpan ActiveStartTime { get; set; }

        public int ActiveDuration { get; set; }
    }

    public class LRUCache<K, V>
    {
        private const int MINCAPACITY = 1;
        private int capacity;
        private Dictionary<K, V> items;
        private LinkedList<K> lruList;

        public LRUCache(int capacityParam)
        {
            // Capacities below 1 are raised to 1, so 0 or -5 both give 1.
            this.capacity = (capacityParam >= MINCAPACITY) ? capacityParam : MINCAPACITY;
            items = new Dictionary<K, V>();
            lruList = new LinkedList<K>();
        }

        public int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// A miss returns default(V) and leaves the order unchanged.
        /// </summary>
        public V Get(K key)
        {
            V value;
            value = default(V);

            lock (this)
            {
                if (items.TryGetValue(key, out value))
                {
                    lruList.Remove(key);
                    lruList.AddFirst(key);
                }
            }

            return value;
        }

        /// <summary>
        /// Returns the value previously stored for the key, or default(V). Example: with capacity 2
        /// holding A (front) and B, Put(C) evicts B; a following Put(A, x) evicts nothing and
        /// returns A's old value.
        /// </summary>
        public V Put(K key, V value)
        {
            V returnvalue;
            returnvalue = default(V);
            lock (this)
            {
                if (items.Count >= this.capacity && !items.ContainsKey(key))
                {
                    K last = lruList.Last.Value;
                    lruList.RemoveLast();
                    items.Remove(last);
                }

                if (items.TryGetValue(key, out returnvalue))
                {
                    items.Remove(key);
                    lruList.Remove(key);
                }

                items.Add(key, value);
                lruList.AddFirst(key);
            }

            return returnvalue;
        }

        public void Remove(K key)
        {
            lock (this)
            {
                if (items.ContainsKey(key))
                {
                    items.Remove(key);
                    lruList.Remove(key);
                }
            }
        }

        public void Clear()
        {
            lock (this)
            {
                items.Clear();
                lruList.Clear();
            }
        }

        /// <summary>
        /// Disposes values that implement IDisposable, then empties both collections through Clear,
        /// which takes the lock again.
        /// </summary>
        public void DisposeAndClear()
        {
            lock (this)
            {
                foreach (var item in items)
                {
                    (item.Value as IDisposable)?.Dispose();
                }
            }

            this.Clear();
        }
    }
}
