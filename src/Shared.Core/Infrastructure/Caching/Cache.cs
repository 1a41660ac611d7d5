/*
 * Keeps cached responses in an in-memory store that is mirrored to a SQLite database and, for
 * image entries, to files in an images subfolder under the given root folder. An instance is built
 * only through CreateAsync, which validates the names and then runs InitializeAsync to open the
 * folders and, outside test mode, open the database and load its entries into memory. Reads are
 * served from memory only, while writes and deletes go to memory and, outside test mode, to
 * SQLite. Writes can start a size or retention purge through the cleanup strategy, and image file
 * names are recorded in a to-be-deleted list in SQLite so that background cleaning can retry their
 * deletion.
 */
using PCLStorage;
using Shared.Core.Infrastructure.AppInfo;
using Shared.Core.Infrastructure.Configuration.Manifest;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.FileSystem;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Settings;
using Shared.Core.Infrastructure.Sqlite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Caching
{
    // Defines the functionality for a cache.
    internal class Cache : ICache, IDisposable
    {
        internal const string DefaultRootFolderName = "cache";           // The name of the folder within which the cache exists.
        internal const string DefaultImageFolderName = "images";         // The subfolder within the cache folder
        internal const string DefaultSqliteFileName = "cache.db";        // The name of the (local file) cache database.

        private readonly string cacheImageFolderName;
        private readonly string cacheRootFolderName;
        private readonly string sqliteFileName;

        private readonly IFolderWrapper rootFolder;
        private IFolderWrapper cacheFolder;             // The cache folder (PCLStorage).
        private IFolderWrapper imagesFolder;            // The image files are written to this folder.

        /// <summary>
        /// Settings store that holds the persisted last retention cleanup time and the
        /// ForceCacheAllRequests and IgnoreBypassCache keys, which suppress cleanup after writes.
        /// </summary>
        private readonly ISettingsContainer applicationData;

        /// <summary>
        /// The memory store answers every read and size query. The SQLite store stays null when
        /// Policy.IsTestMode is set, because InitializeAsync creates it only outside test mode.
        /// </summary>
        private CacheRwStrategyMemory cacheRwStrategyMemory;
        private CacheRwStrategySqlite cacheRwStrategySqlite;

        private CacheCleanupStrategy cleanUpStrategy;
        private string imagesFolderPrefix;
        /// <summary>
        /// In-memory copy of the persisted cleanup time, loaded on first read of
        /// LastRetentionCleanup.
        /// </summary>
        private DateTimeOffset? lastRetentionCleanup;
        /// <summary>
        /// Static, so it is resolved once per process by the first constructor and then stamped as
        /// Version on every entry written.
        /// </summary>
        private static string appVersion;
        internal TimeSpan RetentionPeriodInDays { get; private set; }

        internal const double AllowedCacheOverflowMultiplier = 1.1;    // Allowed overflow size of cache = 10%.
        internal const double MinimumAllowedCacheOverflow = 1048576;  // Minimum allowed overflow size of cache = 1MB

        /// <summary>
        /// Defaults to DateTimeOffset.MinValue when nothing parseable is stored, so the first
        /// cleanup check after install always counts the retention period as elapsed.
        /// </summary>
        internal DateTimeOffset LastRetentionCleanup
        {
            get
            {
                if (lastRetentionCleanup == null || lastRetentionCleanup.HasValue == false)
                {
                    lastRetentionCleanup = DateTimeOffset.MinValue;
                    // The setting key is CacheId followed by "LastRetentionCleanup", and it is
                    // parsed with the invariant culture to match the format the setter writes.
                    if (DateTime.TryParse(applicationData.GetValueOrDefault(CacheId + "LastRetentionCleanup", string.Empty),
                        CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime readDateTime))
                    {
                        lastRetentionCleanup = readDateTime;
                    }
                }
                return (DateTimeOffset)lastRetentionCleanup;
            }
            set
            {
                // Only value.DateTime is stored, so the offset is dropped and the value is read
                // back as a plain DateTime.
                applicationData.AddOrUpdateValue(
                    CacheId + "LastRetentionCleanup",
                    value.DateTime.ToString(CultureInfo.InvariantCulture));
                lastRetentionCleanup = value;
            }
        }

        internal Task LastCleanupTask { get; private set; }

        /// <summary>
        /// Built once from the configured names rather than from imagesFolder.Path, e.g. root path
        /// "/data" with the defaults gives "/data/cache/images".
        /// </summary>
        public string ImagesFolderPrefix
        {
            get
            {
                if (imagesFolderPrefix == null)
                {
                    imagesFolderPrefix = string.Join("/", new string[] { rootFolder.Path, cacheRootFolderName, cacheImageFolderName });
                }
                return imagesFolderPrefix;
            }
        }

        /// <summary>
        /// Created lazily on first use, so every cleanup call goes through the same
        /// SpaceBasedCleanup instance.
        /// </summary>
        public CacheCleanupStrategy CleanUpStrategy
        {
            get
            {
                if (cleanUpStrategy == null)
                {
                    cleanUpStrategy = new SpaceBasedCleanup(this);
                }
                return cleanUpStrategy;
            }
        }

        // Gets the cache ID.
        public string CacheId { get; } = "SQLiteCache";

        // Gets the cache policy.
        public ICachePolicy Policy { get; }

        // Constructor.
        private Cache(CachePolicy cachePolicy, IFolderWrapper rootFolder, ISettingsContainer applicationData,
            string cacheRootFolderName, string cacheImageFolderName, string sqliteCacheDbName)
        {
            Policy = cachePolicy;
            this.rootFolder = rootFolder;
            this.applicationData = applicationData;

            this.cacheRootFolderName = cacheRootFolderName;
            this.cacheImageFolderName = cacheImageFolderName;
            this.sqliteFileName = sqliteCacheDbName;
            // Resolved through the service locator only when no earlier instance has set the
            // static field.
            if (appVersion == null)
            {
                appVersion = Locator.Instance.Resolve<IAppInfo>().AppVersion;
            }
        }

        // Creates the cache instance and initializes it.
        public static async Task<Cache> CreateAsync(CachePolicy cachePolicy, IFolderWrapper rootFolder,
            ISettingsContainer applicationData, ISqlitePlatformStrategy sqlitePlatformStrategy,
            string cacheRootFolderName = DefaultRootFolderName, string cacheImageFolderName = DefaultImageFolderName,
            string sqliteCacheDbName = DefaultSqliteFileName)
        {
            // Rejects null, empty or whitespace names before any folder or file is touched.
            if (string.IsNullOrWhiteSpace(cacheRootFolderName) || string.IsNullOrWhiteSpace(cacheImageFolderName)
                || string.IsNullOrWhiteSpace(sqliteCacheDbName))
            {
                throw new ArgumentException("Invalid name for cache folder and files names.");
            }
            if (cachePolicy == null)
            {
                throw new ArgumentNullException("cachePolicy", "A CachePolicy is required.");
            }
            var cache = new Cache(cachePolicy, rootFolder, applicationData,
                cacheRootFolderName, cacheImageFolderName, sqliteCacheDbName);
            // The instance is returned only after its folders exist and, outside test mode, its
            // database content is loaded.
            await cache.InitializeAsync(sqlitePlatformStrategy).ConfigureAwait(continueOnCapturedContext: false);
            return cache;
        }

        // Initializes the cache instance.
        private async Task InitializeAsync(ISqlitePlatformStrategy sqlitePlatformStrategy)
        {
            // The order matters because the images folder is created inside the cache folder.
            cacheFolder = await rootFolder.CreateOrOpenFolderAsync(cacheRootFolderName);
            imagesFolder = await cacheFolder.CreateOrOpenFolderAsync(cacheImageFolderName);

            cacheRwStrategyMemory = new CacheRwStrategyMemory();

            if (!Policy.IsTestMode)
            {
                var databasePath = System.IO.Path.Combine(cacheFolder.Path, sqliteFileName);
                cacheRwStrategySqlite = new CacheRwStrategySqlite(sqlitePlatformStrategy, databasePath,
                    Policy.SqliteCacheFlushTimerMinPeriodInMilliseconds, Policy.SqliteCacheFlushTimerMaxPeriodInMilliseconds);
                // resetDoNotPurgeCounts is false, so pin counts stored in the database survive a
                // restart.
                cacheRwStrategySqlite.Initialize(resetDoNotPurgeCounts: false);
                // Copies every stored entry into memory, so later reads never query SQLite.
                System.Collections.Generic.IEnumerator<CacheEntry> enumerableList = cacheRwStrategySqlite.GetEnumerator();
                cacheRwStrategyMemory.ReloadContent(enumerableList);
            }
        }

        // Executes cache cleaning asynchronously.
        public Task ExecuteCleaningAsync()
        {
            return CleanUpStrategy.ExecuteBackgroundCleaningAsync();
        }

        // Gets an HTTP cache response object (which contains cache entry data) associated with HTTP request.
        // Allows to return the image Uri instead of the image byte[].
        public Task<CacheResponse> ReadCacheEntryAsync(string cacheKey, bool retrieveLocalUri = false)
        {
            // Stays null when the key is unknown, so callers can tell a miss from a stale hit.
            CacheResponse response = null;
            CacheEntry cacheEntry = cacheRwStrategyMemory.ReadEntry(cacheKey);
            if (cacheEntry != null)
            {
                response = new CacheResponse();
                DateTime now = DateTime.UtcNow;
                // A stale entry is still returned, with only IsStale set, and the caller decides
                // whether to revalidate it.
                response.IsStale = !cacheEntry.IsCacheEntryValid(now);
                if (retrieveLocalUri)
                {
                    // Data is not read on this path, so callers get DiskUri and the other metadata
                    // without loading bytes.
                    response.Entry = cacheEntry;      // Caller is only interested in the cache entry with the image Uri (not the actual image itself).
                }
                else
                {
                    // Access the cache and get the image data.
                    response.ByteArray = cacheEntry.Data;
                    // For null or empty data the response is still returned with IsStale but no
                    // Entry, and the key is deleted in the background with faults logged.
                    if (response.ByteArray == null || response.ByteArray.Length == 0)
                    {
                        // Should not have happened, but the File may have been deleted.
                        Task.Run(() => DeleteCacheEntryAsync(cacheKey)).LogAndContinueOnFaulted();
                    }
                    else
                    {
                        response.Entry = cacheEntry;
                    }
                }
            }
            // All work is synchronous, so an already completed task is returned.
            return Task.FromResult(response);
        }

        // Gets the cache entry (only) without loading the data.
        public Task<CacheEntry> GetCacheEntryAsync(string cacheKeyString)
        {
            var entry = cacheRwStrategyMemory.ReadEntry(cacheKeyString);
            return Task.FromResult(entry);
        }

        // Writes an HTTP response (key and data) to the cache.
        // Allows to return the image Uri instead of the image byte[].
        public async Task<CacheEntry> WriteCacheEntryAsync(
            string cacheKey, string originalUri, byte[] byteArray,
            string eTag, DateTimeOffset? serverLastModifiedTime, DateTimeOffset? serverExpiryTime, double? datasourceDefaultExpiry, CacheControlType cacheControl,
            bool isPrefetch, bool isImage,
            CancellationToken cancellationToken = default(CancellationToken), string fileName = null)
        {
            // A missing key or URI, or empty data, writes nothing and returns null.
            if (string.IsNullOrWhiteSpace(cacheKey) || string.IsNullOrWhiteSpace(originalUri) || byteArray == null || byteArray.Length == 0)
            {
                return null;
            }
            try
            {
                var now = DateTimeOffset.UtcNow;
                // Size is 1 for HeadersOnly so those entries barely count toward the cache total.
                // DoNotPurgeCount is int.MaxValue for Permanent, so cleanup and
                // DeleteCacheEntryAsync skip the entry.
                var cacheEntry = new CacheEntry
                {
                    KeyString = cacheKey,
                    CreationTime = now,
                    UpdateTime = now,
                    LastAccessed = now,
                    OriginalUri = originalUri,
                    IsPrefetch = isPrefetch,
                    IsImage = isImage,
                    ETag = eTag,
                    ServerLastModifiedTime = serverLastModifiedTime,
                    ServerExpiryTime = serverExpiryTime ?? CalculateExpiryTime(datasourceDefaultExpiry),
                    Version = appVersion,
                    Size = cacheControl.HasFlag(CacheControlType.HeadersOnly) ? 1 : byteArray.Length,
                    DoNotPurgeCount = cacheControl.HasFlag(CacheControlType.Permanent) ? int.MaxValue : 0
                };

                // A supplied fileName is reused as both ResponseId and the image file name.
                // Without one, a new GUID is used for both.
                string guid = fileName ?? Guid.NewGuid().ToString();
                cacheEntry.ResponseId = guid;

                if (cacheEntry.IsImage)
                {
                    IFileWrapper file = null;

                    try
                    {
                        // Image bytes go to a file instead of Data, and DiskUri and FileName are
                        // set only when a file object comes back.
                        file = await WriteFileAsync(guid, byteArray, cancellationToken);
                        if (file != null)
                        {
                            cacheEntry.DiskUri = Path.Combine(imagesFolder.Path, file.Name);
                            cacheEntry.FileName = file.Name;
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        await (file?.DeleteAsync(default(CancellationToken))).ConfigureAwait(false);
                    }
                    file = null;
                }
                else
                {
                    // Non-image bytes are kept in the entry itself. HeadersOnly stores a one-byte
                    // placeholder that matches its Size of 1.
                    cacheEntry.Data = cacheControl.HasFlag(CacheControlType.HeadersOnly) ? new byte[1] : byteArray;
                }

                // After cancellation the entry is added to neither store and the method returns
                // null.
                if (!cancellationToken.IsCancellationRequested)
                {
                    // The memory store is updated first, so reads see the entry immediately while
                    // SQLite persists it.
                    cacheRwStrategyMemory.AddUpdateEntry(cacheEntry);
                    if (!Policy.IsTestMode)
                    {
                        cacheRwStrategySqlite.AddOrUpdate(cacheEntry);
                    }
                    // If either setting key is present, no cleanup runs after the write.
                    if (!applicationData.Contains("ForceCacheAllRequests") &&
                        !applicationData.Contains("IgnoreBypassCache"))
                    {
                        // The cleanup task is not awaited; it is kept in LastCleanupTask so it can
                        // be observed later.
                        LastCleanupTask = CleanUpStrategy.CheckAndMakeSpaceAsync();
                    }

                    return cacheEntry;
                }
            }
            catch (OperationCanceledException)
            {
                //Suppressed
            }
            catch (Exception ex)
            {
                // Any other failure is logged as a warning and the method returns null, just as it
                // does after cancellation.
                Logger.Instance.LogMessage("Caching", LoggingLevel.Warning, ex, "Exception occurred while writing cache entry.");
            }

            return null;
        }

        // Deletes a specified cache item from the cache.
        public Task DeleteCacheEntryAsync(string cacheKey)
        {
            Task fileTask = null;
            if (string.IsNullOrWhiteSpace(cacheKey))
            {
                throw new Exception("DeleteCacheEntryAsync: null/empty cache key");
            }

            CacheEntry cacheEntry = cacheRwStrategyMemory.ReadEntry(cacheKey);
            String guid = null;

            // Pinned entries, whose DoNotPurgeCount is above zero, and unknown keys are left
            // untouched, and an already completed task is returned.
            if (cacheEntry != null && cacheEntry.DoNotPurgeCount <= 0)
            {
                guid = cacheEntry.FileName;

                if (!string.IsNullOrWhiteSpace(guid) && !Policy.IsTestMode)
                {
                    // The file name is recorded before anything is removed, and DeleteFileAsync
                    // clears it only after the file is gone, so ExecuteCleaningAsync can retry if
                    // that deletion fails.
                    cacheRwStrategySqlite.ToBeDeletedFilesAddOrUpdate(guid);
                }

                //delete cache entries from both the persistence store as well as the memory store
                cacheRwStrategyMemory.DeleteEntry(cacheKey);
                if (!Policy.IsTestMode)
                {
                    cacheRwStrategySqlite.Delete(cacheKey);
                }

                //Delete the physical file from phone disk as well
                if (!string.IsNullOrWhiteSpace(guid))
                {
                    fileTask = DeleteFileAsync(imagesFolder, guid);
                }
            }

            // Returns a completed task when there is no file to delete, so callers can always
            // await the result.
            return fileTask ?? Task.FromResult(false);
        }

        // Removes all the cache entries (and definitely all that have can be removed).
        public Task DeleteAllEntriesAsync()
        {
            // Every entry is cleared, pinned ones included, because DoNotPurgeCount is not checked
            // here.
            cacheRwStrategyMemory.DeleteAll();
            if (!Policy.IsTestMode)
            {
                cacheRwStrategySqlite.DeleteAll();
                cacheRwStrategySqlite.ToBeDeletedFilesDeleteAll();
            }
            // The images folder is deleted and recreated on the thread pool, and imagesFolder is
            // replaced only once the new folder exists.
            return Task.Run(async () =>
            {
                await imagesFolder.DeleteAsync();
                imagesFolder = await cacheFolder.CreateOrOpenFolderAsync(cacheImageFolderName);
            });
        }

        // Updates the time stamps for a cache entry (and all it's allowed tollerances).
        // Called by various connectivity algorithms when it was discovered that entry in cache is the same as source originally was
        // i.e. server returned 304 (not modified) in case of http transfer but source version (from 3rd party provider xml) is still the same
        // therefore the cache time should be updated to allow for normal cache mechanism to function.
        // This is all about time of the cache termination date.
        public Task<CacheEntry> MakeCacheEntryCurrentAsync(string cacheKey, string eTag, DateTimeOffset? serverLastModifiedTime,
            DateTimeOffset? serverExpiryTime, double? datasourceDefaultExpiry)
        {
            // Returns null and changes nothing when the key is not in memory.
            CacheEntry cacheEntry = cacheRwStrategyMemory.ReadEntry(cacheKey);
            if (cacheEntry != null)
            {
                // UpdateTime takes the entry's stored LastAccessed value, not the current clock.
                DateTimeOffset now = cacheEntry.LastAccessed;
                cacheEntry.UpdateTime = now;
                cacheEntry.ETag = eTag;
                cacheEntry.ServerLastModifiedTime = serverLastModifiedTime;
                // Expiry is recomputed by the same rules WriteCacheEntryAsync uses.
                cacheEntry.ServerExpiryTime = serverExpiryTime ?? CalculateExpiryTime(datasourceDefaultExpiry);
                if (!Policy.IsTestMode)
                {
                    cacheRwStrategySqlite.MakeItCurrent(cacheEntry);
                }
            }
            return Task.FromResult(cacheEntry);
        }

        // Updates the do-not-purge flag.
        public Task<bool> UpdateDoNotPurgeFlagAsync(string cacheKey, bool doNotPurge)
        {
            // Pinning is a counter, not a flag: two pins followed by one unpin leave the count at
            // 1, so the entry is still protected from purging.
            if (doNotPurge)
            {
                cacheRwStrategyMemory.IncrementDoNotPurgeCount(cacheKey);
                if (!Policy.IsTestMode)
                {
                    cacheRwStrategySqlite.IncrementDoNotPurgeCount(cacheKey);
                }
            }
            else
            {
                cacheRwStrategyMemory.DecrementDoNotPurgeCount(cacheKey);
                if (!Policy.IsTestMode)
                {
                    cacheRwStrategySqlite.DecrementDoNotPurgeCount(cacheKey);
                }
            }
            // Reports true whatever happened, including for unknown keys.
            return Task.FromResult(true);
        }

        // Updates the cache total allowed size, based on free space available in the device.
        public async Task UpdateCacheAllowedSizeInBytesAsync()
        {
            long freeSpaceBytes = await cacheFolder.GetFreeSpaceBytesAsync();

            // calculate for every 1Gb free space after first 32GB, plus this many Mb to the cache size
            var cachePolicy = Policy as CachePolicy;
            // The size is reset to the base size on each call, so the allowance also shrinks when
            // free space drops.
            cachePolicy.CacheDynamicallyAllowedSize = cachePolicy.SizeInBytes;

            // Example: with 40 GB free, 8 whole GB are in excess. With
            // CacheSizeIncrementPerGbInMBytes of 2, that adds 8 × 1048576 × 2 = 16777216 bytes,
            // and the total is capped at MaximumCacheSizeInBytes.
            if (freeSpaceBytes > 34359738368L) // 32GB
            {
                int NumberOfGigabytesInExcess = (int)((freeSpaceBytes - 34359738368L) / 1073741824L);
                int IncreaseInMB = Convert.ToInt32(NumberOfGigabytesInExcess * 1048576 * cachePolicy.CacheSizeIncrementPerGbInMBytes); // in bytes
                int dynamicCacheSize = cachePolicy.SizeInBytes + IncreaseInMB;
                // The dynamic size is applied only when it grows past the base size.
                if (dynamicCacheSize > cachePolicy.SizeInBytes)
                {
                    cachePolicy.CacheDynamicallyAllowedSize = Math.Min(dynamicCacheSize, cachePolicy.MaximumCacheSizeInBytes);
                }
            }
        }

        // Writes memory cache to local SQlite DB.
        public void Save()
        {
            if (!Policy.IsTestMode)
            {
                // Writes pending entries to the database immediately, without waiting for the
                // strategy's own flush period.
                cacheRwStrategySqlite.Flush();
            }
        }

        // Disposes the cache.
        public void Dispose()
        {
            if (!Policy.IsTestMode)
            {
                // Only the SQLite store holds resources to release, and in test mode it was never
                // created.
                cacheRwStrategySqlite.Dispose();
            }
        }

        /// <summary>
        /// Precedence is a positive data-source expiry in seconds, then a policy DefaultExpiry of
        /// -1 meaning never expires, then DefaultExpiry seconds from now. For example, 3600 gives
        /// one hour from now, while 0 or a negative value falls through to the policy.
        /// </summary>
        private DateTimeOffset CalculateExpiryTime(double? datasourceDefaultExpiry)
        {
            var now = DateTimeOffset.UtcNow;
            if (datasourceDefaultExpiry != null && datasourceDefaultExpiry.Value > 0)
            {
                return now.AddSeconds(datasourceDefaultExpiry.Value);
            }
            if (Policy.DefaultExpiry == -1)
            {
                return DateTimeOffset.MaxValue;
            }
            return now.AddSeconds(Policy.DefaultExpiry);
        }

        public Task DeleteCacheEntriesBunchAsync(List<string> cacheKeyList, List<string> imageFileList)
        {
            // There can be no more image files than keys, because each image belongs to one entry.
            if (cacheKeyList == null || imageFileList == null || cacheKeyList.Count < imageFileList.Count)
            {
                throw new Exception("DeleteCacheEntriesBunchAsync: invalid parameters");
            }

            Task fileTask = null;
            if (cacheKeyList.Count > 0)
            {
                // Delete batch.
                if (!Policy.IsTestMode)
                {
                    // The file names are recorded before the rows are deleted, so any file whose
                    // deletion fails stays listed for background cleaning.
                    cacheRwStrategySqlite.ToBeDeletedFilesAddOrUpdate(imageFileList);

                    // Remove files from DB.
                    cacheRwStrategySqlite.Delete(cacheKeyList);
                }

                // Pinned status is not checked here, because the callers have already filtered out
                // entries with DoNotPurgeCount above zero.
                cacheRwStrategyMemory.DeleteBunch(cacheKeyList);

                // Delete all files we may have.
                if (imageFileList.Count > 0)
                {
                    // File deletion runs in the background. Database and memory removal above has
                    // already finished when this task is returned.
                    fileTask = DeleteFilesAsync(imageFileList);
                }
            }

            return fileTask ?? Task.FromResult(false);
        }

        /// <summary>
        /// This is the sum of entry Size values held in memory, so HeadersOnly entries add 1 byte
        /// each.
        /// </summary>
        public int GetCacheTotalSizeInBytes()
        {
            return cacheRwStrategyMemory.GetTotalSize();
        }

        public List<CacheEntry> GetCacheEntryList()
        {
            return cacheRwStrategyMemory.GetCacheEntryList();
        }

        public List<string> GetListOfToBeDeletedFiles()
        {
            if (!Policy.IsTestMode)
            {
                // These are files whose deletion is still pending from earlier deletes. In test
                // mode nothing is recorded, so the list is empty.
                return cacheRwStrategySqlite.ToBeDeletedFilesReadAll();
            }

            return new List<string>();
        }

        #region For testing only

        public void ClearMemoryCache()
        {
            cacheRwStrategyMemory?.DeleteAll();
        }

        public void TrimMemory()
        {
            cacheRwStrategyMemory?.TrimMemory();
        }

        public void StopCacheFlush()
        {
            cacheRwStrategySqlite.StopCacheFlush();
        }

        public void StartCacheFlush()
        {
            cacheRwStrategySqlite.StartCacheFlush();
        }

        /// <summary>
        /// Creates the file or overwrites one with the same name in the current images folder. It
        /// returns null without writing when no file object is obtained.
        /// </summary>
        public async Task<IFileWrapper> WriteFileAsync(string fileName, byte[] byteArray, CancellationToken cancellationToken = default(CancellationToken))
        {
            var file = await imagesFolder.CreateOrOverwriteFileAsync(fileName);
            if (file != null)
            {
                await file.WriteAsync(byteArray, cancellationToken);
            }
            return file;
        }

        /// <summary>
        /// Clears both stores and the pending-file list but leaves files on disk.
        /// </summary>
        public void ForceDeleteAllData()
        {
            cacheRwStrategyMemory.DeleteAll();
            cacheRwStrategySqlite.DeleteAll();
            cacheRwStrategySqlite.ToBeDeletedFilesDeleteAll();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Singular deletion of a file from the device storage.
        /// </summary>
        /// <param name="baseFolder">Folder where to search for the file.</param>
        /// <param name="fileName">The unique reference/guid of the file.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Whether the deletion succeeded.</returns>
        private async Task<bool> DeleteFileAsync(IFolderWrapper baseFolder, string fileName, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Starts as true, so empty names, test mode and missing files all count as success.
            bool deleteSuccesful = true;

            if (!string.IsNullOrWhiteSpace(fileName))
            {
                try
                {
                    if (!Policy.IsTestMode)
                    {
                        // A null result means the file is already gone, which is treated the same
                        // as deleting it.
                        var file = await baseFolder.GetFileAsync(fileName, cancellationToken);
                        if (file != null)
                        {
                            await file.DeleteAsync(cancellationToken);
                        }

                        // This runs only after the file was deleted or found missing. Any
                        // exception skips it, so the name stays listed for a later retry.
                        cacheRwStrategySqlite.ToBeDeletedFilesDelete(fileName);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation reports failure without logging.
                    deleteSuccesful = false;
                }
                catch (FileNotFoundException) { /* noop */ }
                catch (Exception e)
                {
                    deleteSuccesful = false;
                    string infoMessage = string.Format(CultureInfo.InvariantCulture, "Failed to delete file {0} from folder {1}.", fileName, baseFolder.Name);
                    Logger.Instance.LogMessage("Caching", LoggingLevel.Error, e, infoMessage);
                }
            }

            return deleteSuccesful;
        }

        /// <summary>
        /// Used for deletion batch files
        /// </summary>
        /// <param name="fileNames">The names of the files to delete.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The task deleting the files.</returns>
        protected internal Task DeleteFilesAsync(List<string> fileNames, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Distinct ensures a repeated name is deleted only once. All deletions run
            // concurrently on the thread pool, and the returned task completes when every one has
            // finished.
            return Task.Run(() => Task.WhenAll(fileNames.Distinct().Select(filename => DeleteFileAsync(imagesFolder, filename, cancellationToken))));
        }
        #endregion
    }
}
