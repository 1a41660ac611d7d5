/*
 * Decides when cached entries are purged and carries out the purge through the Cache's own delete
 * methods. The base class keeps the Cache and offers background cleaning that retries files still
 * in the to-be-deleted list. SpaceBasedCleanup, created lazily by Cache and called after writes,
 * runs a least-recently-accessed purge when the total size passes the overflow limit. Otherwise it
 * runs a retention purge at most once per RetentionCleanupPeriodInDays.
 */
using Shared.Core.Infrastructure.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Caching
{
    // An abstract class encapsulating the cache cleanup strategy.
    internal abstract class CacheCleanupStrategy
    {
        protected Cache cache;

        public abstract Task CheckAndMakeSpaceAsync();

        protected CacheCleanupStrategy(Cache cache)
        {
            this.cache = cache;
        }

        public async Task ExecuteBackgroundCleaningAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Cancellation is checked before and after reading the list, and the token is also
            // passed to each file deletion.
            cancellationToken.ThrowIfCancellationRequested();
            var toBeDeletedFiles = cache.GetListOfToBeDeletedFiles();
            cancellationToken.ThrowIfCancellationRequested();
            if (toBeDeletedFiles != null && toBeDeletedFiles.Count > 0)
            {
                await cache.DeleteFilesAsync(toBeDeletedFiles, cancellationToken);
            }
        }
    }

    // Sees if there is enough space in the cache and if not it removes least recently used items until enough space is available.
    internal class SpaceBasedCleanup : CacheCleanupStrategy
    {
        public SpaceBasedCleanup(Cache cache)
            : base(cache)
        {
        }

        public override Task CheckAndMakeSpaceAsync()
        {
            Task task = null;
            DateTimeOffset now = DateTimeOffset.UtcNow;

            var cacheSizeInBytes = cache.GetCacheTotalSizeInBytes();
            // The limit is the larger of 110% and the allowed size plus 1 MB. For 50 MB (52428800
            // bytes) that is 57671680, while for 5 MB the extra 1 MB wins, giving 6291456. The two
            // limits are equal at 10 MB.
            var allowedCacheOverflowSize = Cache.AllowedCacheOverflowMultiplier * cache.Policy.CacheDynamicallyAllowedSize;
            var minAllowedCacheOverflowSize = cache.Policy.CacheDynamicallyAllowedSize + Cache.MinimumAllowedCacheOverflow;

            // The size check comes first, so a size purge takes the place of a due retention
            // purge.
            if (cacheSizeInBytes >= Math.Max(allowedCacheOverflowSize, minAllowedCacheOverflowSize))
            {
                task = CleanUpAsync(PurgeType.SizeBasedPurging);
            }
            else if (cache.LastRetentionCleanup < now - new TimeSpan(cache.Policy.RetentionCleanupPeriodInDays, 0, 0, 0))
            {
                // The timestamp is saved before the purge starts, so writes later in the same
                // period skip retention cleanup even while this purge is still running.
                cache.LastRetentionCleanup = now;
                task = CleanUpAsync(PurgeType.RetentionBasedPurging);
            }
            else
            {
                // Returns an already completed task when no purge is needed.
                task = Task.Delay(0);
            }
            return task ?? Task.FromResult(false);
        }

        private Task CleanUpAsync(PurgeType purgeType)
        {
            Task task = null;
            var allowedCacheOverflowSize = Cache.AllowedCacheOverflowMultiplier * cache.Policy.CacheDynamicallyAllowedSize;
            var minAllowedCacheOverflowSize = cache.Policy.CacheDynamicallyAllowedSize + Cache.MinimumAllowedCacheOverflow;
            var maxAllowedCacheOverflowSize = Math.Max(allowedCacheOverflowSize, minAllowedCacheOverflowSize);

            var cacheSizeInBytes = cache.GetCacheTotalSizeInBytes();
            Logger.Instance.LogMessage("Caching", LoggingLevel.Information, string.Format(CultureInfo.InvariantCulture,
                "Size of entries cached = {0}, cache policy size = {1}",
                cacheSizeInBytes, cache.Policy.CacheDynamicallyAllowedSize));

            // Size-based purging re-checks the limit against a freshly read total. Retention
            // purging always proceeds.
            bool purging = (purgeType == PurgeType.RetentionBasedPurging || (cacheSizeInBytes >= maxAllowedCacheOverflowSize));
            if (purging)
            {
                // The purge target is the allowed size, not the overflow limit. For example,
                // 60000000 bytes against 52428800 gives 7571200 bytes to remove. For retention
                // purging the value is computed but not used in selection.
                var extraBytes = cacheSizeInBytes - (int)cache.Policy.CacheDynamicallyAllowedSize;

                var cacheKeysAndFileNames = FindCacheEntriesToDelete(purgeType, extraBytes);
                var cacheKeyList = cacheKeysAndFileNames.Item1;
                var imageFileList = cacheKeysAndFileNames.Item2;
                task = cache.DeleteCacheEntriesBunchAsync(cacheKeyList, imageFileList);
            }

            return task ?? Task.FromResult(false);
        }

        /// <summary>
        /// Returns the keys to delete, the image file names among them, and the total Size of the
        /// chosen entries.
        /// </summary>
        private Tuple<List<string>, List<string>, int> FindCacheEntriesToDelete(PurgeType cleanUpType, double extraBytes = 0)
        {
            double deletedBytes = 0;
            List<string> cacheKeyList = new List<string>();  // List for the cache keys to be deleted from DB
            List<string> imgFileList = new List<string>();   // List for the image files to be deleted from memory

            PurgeType sizeBased = PurgeType.SizeBasedPurging;
            PurgeType retentionBased = PurgeType.RetentionBasedPurging;

            var cacheEntryList = cache.GetCacheEntryList();
            if (cleanUpType == sizeBased)
            {
                // For a size purge, the oldest LastAccessed entries are taken first. A retention
                // purge keeps the order of the memory store's list.
                cacheEntryList = cacheEntryList.OrderBy(x => x.LastAccessed).ToList();
            }

            foreach (var cacheEntry in cacheEntryList)
            {
                var isRetentionExpired = (cacheEntry.LastAccessed < DateTimeOffset.UtcNow - TimeSpan.FromDays(cache.Policy.MaxRetentionTimeInDays));

                if (cacheEntry.DoNotPurgeCount <= 0)
                {
                    bool isAddableRetentionBased = (cleanUpType == retentionBased && isRetentionExpired);
                    // An entry is still added while the running total is below the target, so the
                    // last one can overshoot. For example, a target of 100 with two entries of 60
                    // removes both, 120 bytes in total.
                    bool isAddableSizeBased = (cleanUpType == sizeBased && deletedBytes < extraBytes);
                    if (isAddableSizeBased || isAddableRetentionBased)
                    {
                        cacheKeyList.Add(cacheEntry.KeyString);
                        // Only image entries have files to delete, so the file list can be shorter
                        // than the key list.
                        if (cacheEntry.IsImage)
                        {
                            imgFileList.Add(cacheEntry.FileName);
                        }
                        deletedBytes += cacheEntry.Size;
                    }
                }
            }
            return new Tuple<List<string>, List<string>, int>(cacheKeyList, imgFileList, (int)deletedBytes);
        }
    }
}
