/*
 * Groups values under equal keys and keeps the groups in a circular doubly linked list around a
 * sentinel, so the least recently read group can be found for eviction. A dictionary finds a key's
 * group; Get moves it to the sentinel's Next side and pops a value, while RemoveLast scans from
 * the Prev side and drops empty groups it passes. A group keeps the key that created it, and later
 * equal keys are offered back to their pool.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text;
using Android.Graphics;

namespace Shared.Android.Controls.Glide
{
    public class GroupedLinkedMap<K, V> where K : class, IPoolable where V : class
    {
        #region Public API

        public void Put(K key, V value)
        {
            if (!keyToEntry.TryGetValue(key, out var entry))
            {
                entry = new LinkedEntry<K, V>(key);
                // New groups go to the tail, the end RemoveLast scans first, so a group that has
                // only been written to stays an early eviction candidate until a Get touches it.
                MakeTail(entry);
                keyToEntry.Add(key, entry);
            }
            else
            {
                key.Offer();
            }

            entry.Add(value);
        }

        public V Get(K key)
        {
            // A miss still creates and registers an empty group, so the call returns null and the
            // empty group stays until RemoveLast drops it.
            if (!keyToEntry.TryGetValue(key, out var entry))
            {
                entry = new LinkedEntry<K, V>(key);
                keyToEntry.Add(key, entry);
            }
            else
            {
                key.Offer();
            }

            MakeHead(entry);

            return entry.RemoveLast();
        }

        public V RemoveLast()
        {
            // After RemoveEntry unlinks an empty group its Prev still points at its old
            // predecessor, so the loop keeps walking; reaching the sentinel means every group was
            // empty and null is returned.
            for (LinkedEntry<K, V> last = head.Prev; !last.Equals(head); last = last.Prev)
            {
                var removed = last.RemoveLast();
                if (removed != null)
                {
                    return removed;
                }

                // We will clean up empty lru entries since they are likely to have been one off or unused sizes.
                RemoveEntry(last);
                keyToEntry.Remove(last.Key);
                last.Key.Offer();

            }

            return null;
        }

        public override string ToString()
        {
            var sb = new StringBuilder("GroupedLinkedMap( ");
            LinkedEntry<K, V> current = head.Next;

            bool hadAtLeastOneItem = false;
            for (; !current.Equals(head); current = current.Next)
            {
                hadAtLeastOneItem = true;
                sb.Append('{');
                sb.Append(current.Key);
                sb.Append(':');
                sb.Append(current.Size());
                sb.Append("}, ");
            }

            if (hadAtLeastOneItem)
            {
                // Drops the trailing ", " after the last group, giving e.g. GroupedLinkedMap(
                // {k1:2}, {k2:1} ).
                sb.Remove(sb.Length - 2, 2);
            }

            return sb.Append(" )").ToString();
        }

        #endregion

        #region Implementation

        private readonly Dictionary<K, LinkedEntry<K, V>> keyToEntry = new Dictionary<K, LinkedEntry<K, V>>();

        // Make the head to be at the MRU position
        private readonly LinkedEntry<K, V> head = new LinkedEntry<K, V>();

        private void MakeHead(LinkedEntry<K, V> entry)
        {
            // A new entry links to itself, so RemoveEntry on it only rewrites its own links; that
            // lets MakeHead and MakeTail take both new and already linked entries.
            RemoveEntry(entry);
            entry.Prev = head;
            entry.Next = head.Next;
            UpdateEntry(entry);
        }

        private void MakeTail(LinkedEntry<K, V> entry)
        {
            RemoveEntry(entry);
            entry.Prev = head.Prev;
            entry.Next = head;
            UpdateEntry(entry);
        }

        private void UpdateEntry(LinkedEntry<K, V> entry)
        {
            entry.Next.Prev = entry;
            entry.Prev.Next = entry;
        }

        private void RemoveEntry(LinkedEntry<K, V> entry)
        {
            entry.Prev.Next = entry.Next;
            entry.Next.Prev = entry.Prev;
        }

        #endregion
    }
}
