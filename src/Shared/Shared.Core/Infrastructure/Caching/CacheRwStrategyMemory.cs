/*
 * Keeps cache entries in a dictionary keyed by KeyString, along with a running entry count and a
 * running sum of entry Size values. Every mutating method keeps both counters in step with the
 * dictionary. A single ReaderWriterLockSlim guards all three: lookups and the two getters take the
 * read lock, and every change takes the write lock. The ReloadContent overloads and TrimMemory
 * swap in a whole new dictionary and recount, while add, update and delete adjust the counters one
 * entry at a time. Entries are stored and handed out as the same object references, so a change
 * made through one caller is seen by all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Shared.Core.Infrastructure.Caching
{
    internal class CacheRwStrategyMemory : IDisposable
    {
        /// <summary>
        /// One lock covers the dictionary and both counters, so a reader never sees a total that
        /// disagrees with the dictionary contents.
        /// </summary>
        private readonly ReaderWriterLockSlim memoryCacheLock;
        /// <summary>
        /// Not readonly because ReloadContent and TrimMemory replace the instance rather than
        /// clearing it.
        /// </summary>
        private Dictionary<string, CacheEntry> inMemoryCache;
        /// <summary>
        /// Sum of Size over all stored entries; DeleteAll and the reload paths reset it to zero
        /// before refilling.
        /// </summary>
        private int inMemoryCacheTotalSize;
        /// <summary>
        /// Mirrors inMemoryCache.Count; it is updated alongside every insert and removal rather
        /// than read from the dictionary.
        /// </summary>
        private int totalNumberOfEntries;

        public CacheRwStrategyMemory()
        {
            memoryCacheLock = new ReaderWriterLockSlim();
            inMemoryCache = new Dictionary<string, CacheEntry>();
        }

        /// <summary>
        /// Replaces all content from a list. A duplicate KeyString makes Dictionary.Add throw. The
        /// finally still releases the lock, but the new dictionary keeps the entries added before
        /// the duplicate, and the counters match those entries.
        /// </summary>
        public void ReloadContent(List<CacheEntry> cacheEntryList)
        {
            memoryCacheLock.EnterWriteLock();
            try
            {
                // Sized to the list count so filling it does not trigger rehashing.
                inMemoryCache = new Dictionary<string, CacheEntry>(cacheEntryList.Count);
                this.totalNumberOfEntries = 0;
                this.inMemoryCacheTotalSize = 0;

                foreach (CacheEntry cacheEntry in cacheEntryList)
                {
                    this.inMemoryCache.Add(cacheEntry.KeyString, cacheEntry);
                    this.totalNumberOfEntries++;
                    this.inMemoryCacheTotalSize += cacheEntry.Size;
                }
            }
            finally
            {
                memoryCacheLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Does the same replacement as the list overload, but pulls from an enumerator, so the
        /// source need not be materialized first; the enumerator is not disposed here.
        /// </summary>
        public void ReloadContent(IEnumerator<CacheEntry> cacheEntryIterator)
        {
            this.memoryCacheLock.EnterWriteLock();
            try
            {
                this.inMemoryCache = new Dictionary<string, CacheEntry>();
                this.totalNumberOfEntries = 0;
                this.inMemoryCacheTotalSize = 0;

                // An empty source leaves an empty dictionary and zero counters; returning inside
                // try still runs the finally and releases the lock.
                if (!cacheEntryIterator.MoveNext())
                {
                    return;
                }

                // A do-while is used because the MoveNext above already positioned the enumerator
                // on the first element; a plain while loop would skip it.
                do
                {
                    CacheEntry cacheEntry = cacheEntryIterator.Current;
                    this.inMemoryCache.Add(cacheEntry.KeyString, cacheEntry);
                    this.totalNumberOfEntries++;
                    this.inMemoryCacheTotalSize += cacheEntry.Size;
                }
                while (cacheEntryIterator.MoveNext());
            }
            finally
            {
                this.memoryCacheLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Returns the stored object itself, or null on a miss, and stamps its LastAccessed with
        /// the current UTC time. A null key makes TryGetValue throw ArgumentNullException.
        /// </summary>
        public CacheEntry ReadEntry(string cacheKey)
        {
            CacheEntry cacheEntry = null;

            memoryCacheLock.EnterReadLock();
            try
            {
                this.inMemoryCache.TryGetValue(cacheKey, out cacheEntry);
                if (cacheEntry != null)
                {
                    cacheEntry.LastAccessed = DateTimeOffset.UtcNow;
                }
            }
            finally
            {
                memoryCacheLock.ExitReadLock();
            }

            return cacheEntry;
        }

        public void AddUpdateEntry(CacheEntry cacheEntry)
        {
            // Checked before the lock, so a null never reaches the dictionary or the counters.
            if (cacheEntry == null)
            {
                throw new Exception("Cache: InMemoryCacheAddUpdate: null cacheEntry.");
            }

            this.memoryCacheLock.EnterWriteLock();
            try
            {
                // Replacing a key swaps the old size for the new one without touching the count.
                // For example, an entry of Size 100 replaced by one of Size 150 gives total -100
                // then +150, a net +50.
                if (this.inMemoryCache.ContainsKey(cacheEntry.KeyString))
                {
                    this.inMemoryCacheTotalSize -= this.inMemoryCache[cacheEntry.KeyString].Size;
                }
                else
                {
                    this.totalNumberOfEntries++;
                }

                this.inMemoryCache[cacheEntry.KeyString] = cacheEntry;
                this.inMemoryCacheTotalSize += cacheEntry.Size;
            }
            finally
            {
                this.memoryCacheLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Blank, whitespace and absent keys are silent no-ops. Otherwise the count drops by one
        /// and the total drops by the removed entry's Size.
        /// </summary>
        public void DeleteEntry(string cacheKey)
        {
            if (!string.IsNullOrWhiteSpace(cacheKey))
            {
                this.memoryCacheLock.EnterWriteLock();
                try
                {
                    if (this.inMemoryCache.ContainsKey(cacheKey))
                    {
                        this.totalNumberOfEntries--;
                        this.inMemoryCacheTotalSize -= this.inMemoryCache[cacheKey].Size;
                        this.inMemoryCache.Remove(cacheKey);
                    }
                }
                finally
                {
                    this.memoryCacheLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// A null list throws; an empty list returns without taking the lock. A key repeated in the
        /// list is removed once and then skipped, so the counters are not decremented twice.
        /// </summary>
        public void DeleteBunch(List<string> cacheKeyList)
        {
            if (cacheKeyList == null)
            {
                throw new Exception("InMemoryCacheDeleteBunch: Invalid parameters");
            }

            if (cacheKeyList.Count > 0)
            {
                this.memoryCacheLock.EnterWriteLock();
                try
                {
                    foreach (string cacheKey in cacheKeyList)
                    {
                        if (this.inMemoryCache.ContainsKey(cacheKey))
                        {
                            this.totalNumberOfEntries--;
                            this.inMemoryCacheTotalSize -= this.inMemoryCache[cacheKey].Size;
                            this.inMemoryCache.Remove(cacheKey);
                        }
                    }
                }
                finally
                {
                    this.memoryCacheLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Clears the existing dictionary in place instead of allocating a new one.
        /// </summary>
        public void DeleteAll()
        {
            this.memoryCacheLock.EnterWriteLock();
            try
            {
                this.inMemoryCacheTotalSize = 0;
                this.totalNumberOfEntries = 0;
                this.inMemoryCache.Clear();
            }
            finally
            {
                this.memoryCacheLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Keeps only entries whose DoNotPurgeCount equals exactly int.MaxValue; entries with any
        /// other count, including positive ones, are dropped. The counters are then recomputed from
        /// what survives. For example, entries of Size 10 (int.MaxValue), 20 (count 1) and 30
        /// (count 0) leave one entry and a total of 10.
        /// </summary>
        public void TrimMemory()
        {
            this.memoryCacheLock.EnterWriteLock();
            try
            {
                this.inMemoryCache = this.inMemoryCache.Where(pair => pair.Value.DoNotPurgeCount == int.MaxValue).ToDictionary(pair => pair.Key, pair => pair.Value);
                this.inMemoryCacheTotalSize = this.inMemoryCache.Sum(pair => pair.Value.Size);
                this.totalNumberOfEntries = this.inMemoryCache.Count;
            }
            finally
            {
                this.memoryCacheLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// The read lock yields a value consistent with the last completed write.
        /// </summary>
        public int GetTotalSize()
        {
            var totalSize = 0;
            this.memoryCacheLock.EnterReadLock();
            try
            {
                totalSize = this.inMemoryCacheTotalSize;
            }
            finally
            {
                this.memoryCacheLock.ExitReadLock();
            }

            return totalSize;
        }

        /// <summary>
        /// Changes the stored entry object in place, so callers already holding it from ReadEntry
        /// see the new count. Blank keys and missing keys do nothing.
        /// </summary>
        public void IncrementDoNotPurgeCount(string cacheKey)
        {
            if (!string.IsNullOrWhiteSpace(cacheKey))
            {
                this.memoryCacheLock.EnterWriteLock();
                try
                {
                    CacheEntry cacheEntry = null;
                    this.inMemoryCache.TryGetValue(cacheKey, out cacheEntry);
                    if (cacheEntry != null)
                    {
                        ++cacheEntry.DoNotPurgeCount;
                    }
                }
                finally
                {
                    this.memoryCacheLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Mirrors IncrementDoNotPurgeCount. No lower bound is applied, so repeated calls can take
        /// the count below zero.
        /// </summary>
        public void DecrementDoNotPurgeCount(string cacheKey)
        {
            if (!string.IsNullOrWhiteSpace(cacheKey))
            {
                this.memoryCacheLock.EnterWriteLock();
                try
                {
                    CacheEntry cacheEntry = null;
                    this.inMemoryCache.TryGetValue(cacheKey, out cacheEntry);
                    if (cacheEntry != null)
                    {
                        --cacheEntry.DoNotPurgeCount;
                    }
                }
                finally
                {
                    this.memoryCacheLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// The list is new, but its elements are the live stored entries, not copies.
        /// </summary>
        public List<CacheEntry> GetCacheEntryList()
        {
            List<CacheEntry> cacheEntries = null;

            this.memoryCacheLock.EnterReadLock();
            try
            {
                cacheEntries = this.inMemoryCache.Values.ToList();
            }
            finally
            {
                this.memoryCacheLock.ExitReadLock();
            }

            return cacheEntries;
        }

        /// <summary>
        /// Only the lock is disposed; any later call that takes the lock throws
        /// ObjectDisposedException.
        /// </summary>
        public void Dispose()
        {
            this.memoryCacheLock?.Dispose();
        }

        /// <summary>
        /// Returns the tracked count under the read lock; it equals the dictionary's Count as long
        /// as every change goes through this class.
        /// </summary>
        internal int GetTotalNumberOfEntries()
        {
            var totalNumberOfEntriesCount = 0;
            this.memoryCacheLock.EnterReadLock();
            try
            {
                totalNumberOfEntriesCount = this.totalNumberOfEntries;
            }
            finally
            {
                this.memoryCacheLock.ExitReadLock();
            }

            return totalNumberOfEntriesCount;
        }
    }
}
