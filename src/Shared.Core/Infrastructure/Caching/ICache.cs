using Shared.Core.Infrastructure.Configuration.Manifest;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Caching
{
    /// <summary>
    /// Interface that exposes caching implementations to the platform.
    /// </summary>
    public interface ICache : IDisposable
    {
        /// <summary>
        /// Gets the cache Id.
        /// Name can be different on each platform, therefore ensure use of cache policy to manage size, etc.
        /// </summary>
        /// <value>
        /// The cache ID.
        /// </value>
        string CacheId { get; }

        /// <summary>
        /// Gets the cache policy.
        /// </summary>
        /// <value>
        /// The cache policy.
        /// </value>
        ICachePolicy Policy { get; }

        /// <summary>
        /// Gets the images folder prefix.
        /// </summary>
        /// <value>
        /// The images folder prefix.
        /// </value>
        string ImagesFolderPrefix { get; }

        /// <summary>
        /// Gets the cache entry asynchronously.
        /// </summary>
        /// <param name="cacheKeyString">The cacheKeyString.</param>
        /// <returns></returns>
        Task<CacheEntry> GetCacheEntryAsync(string cacheKeyString);

        /// <summary>
        /// Reads the cache entry asynchronously.
        /// </summary>
        /// <param name="cacheKeyString">The cacheKeyString.</param>
        /// <param name="retrieveLocalUri">if set to <c>true</c> [retrieve local uri].</param>
        /// <returns></returns>
        Task<CacheResponse> ReadCacheEntryAsync(string cacheKeyString, bool retrieveLocalUri = false);

        /// <summary>
        /// Writes the cache entry asynchronously.
        /// </summary>
        /// <param name="cacheKeyString">The cacheKeyString.</param>
        /// <param name="originalUri">OriginalUri (the URI from where the network data is downloaded).</param>
        /// <param name="byteArray">The byte array to cache.</param>
        /// <param name="eTag">The eTag returned on network response.</param>
        /// <param name="serverLastModifiedTime">Server last modified time (as retrieved by the returned network response from server).
        /// The use of nullable, is to handle scenarios where we may not get stale time from the server.</param>
        /// <param name="serverExpiryTime">Server expiration date (as retrieved by the returned network response from server).
        /// The use of nullable, is to handle scenarios where we may not get stale time from the server.</param>
        /// <param name="datasourceDefaultExpiry">Datasource expiration date. This maybe returned from the data-source to replace the default expiration time.
        /// The use of nullable, is to handle scenarios where we may not get stale time from the server.</param>
        /// <param name="cacheControl">The cache control type.</param>
        /// <param name="isPrefetch">is this a prefetch operation.</param>
        /// <param name="isImage">is associated item an image.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="fileName">
        /// The file name to be used for storing data in the local folder. This is really applied in case of Images.
        /// </param>
        /// <returns></returns>
        Task<CacheEntry> WriteCacheEntryAsync(
            string cacheKeyString,
            string originalUri,
            byte[] byteArray,
            string eTag,
            DateTimeOffset? serverLastModifiedTime,
            DateTimeOffset? serverExpiryTime,
            double? datasourceDefaultExpiry,
            CacheControlType cacheControl,
            bool isPrefetch,
            bool isImage,
            CancellationToken cancellationToken = default(CancellationToken),
            string fileName = null);

        /// <summary>
        /// Deletes the cache entry asynchronously.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        Task DeleteCacheEntryAsync(string key);

        /// <summary>
        /// Deletes all cache entries asynchronously.
        /// </summary>
        /// <returns></returns>
        Task DeleteAllEntriesAsync();

        /// <summary>
        /// Forces an absolute deletion of all cache entries (including both database records and files), given that the cache is marked as deletable.
        /// Use this API with utmost caution, it becomes especially useful in dev<->prod scenarios where there is urgency to reduce cleanup cycle so that cache can eagerly reset given a new set of source urls.
        /// </summary>
        void ForceDeleteAllData();

        /// <summary>
        /// Makes the cache entry current asynchronously.
        /// </summary>
        /// <param name="cacheKeyString">The cacheKeyString.</param>
        /// <param name="eTag">The eTag.</param>
        /// <param name="serverLastModifiedTime">Server last modified time (as retrieved by the returned network response from server).
        /// The use of nullable, is to handle scenarios where we may not get stale time from the server.</param>
        /// <param name="serverExpiryTime">Server expiration date (as retrieved by the returned network response from server).
        /// The use of nullable, is to handle scenarios where we may not get stale time from the server.</param>
        /// <param name="datasourceDefaultExpiry">Datasource expiration date. This maybe returned from the data-source to replace the default expiration time.
        /// The use of nullable, is to handle scenarios where we may not get stale time from the server.</param>
        /// <returns></returns>
        Task<CacheEntry> MakeCacheEntryCurrentAsync(
            string cacheKeyString,
            string eTag,
            DateTimeOffset? serverLastModifiedTime,
            DateTimeOffset? serverExpiryTime,
            double? datasourceDefaultExpiry);

        /// <summary>
        /// Updates the do not purge flag asynchronously.
        /// </summary>
        /// <param name="cachekey">The cachekey.</param>
        /// <param name="doNotPurge">the marker.</param>
        /// <returns></returns>
        Task<bool> UpdateDoNotPurgeFlagAsync(string cachekey, bool doNotPurge);

        /// <summary>
        /// Updates cache allowed size in bytes asynchronously
        /// Used in the case of dynamic cache resizing, we may adjust the size limit used by sqlite engine.
        /// </summary>
        /// <returns></returns>
        Task UpdateCacheAllowedSizeInBytesAsync();

        /// <summary>
        /// Performs Cache Cleaning.
        /// Cache handles the details of whether a background timer should kick in or not when a size mismatch is found.
        /// </summary>
        /// <returns></returns>
        Task ExecuteCleaningAsync();

        /// <summary>
        /// Saves this instance is used to commit all changes into the sqlite.
        /// </summary>
        void Save();

        /// <summary>
        /// Clears the memory cache.
        /// </summary>
        void ClearMemoryCache();

        /// <summary>
        /// Trims the memory of in-memory entries.
        /// </summary>
        void TrimMemory();

        /// <summary>
        /// Stops the cache flush.
        /// </summary>
        void StopCacheFlush();

        /// <summary>
        /// Starts the cache flush.
        /// </summary>
        void StartCacheFlush();
    }
}
