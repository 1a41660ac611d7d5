namespace Shared.Core.Infrastructure.Caching
{
    /// <summary>
    /// Cache Policy expresses the desired over-all rules applied when cleaning up cache.
    /// </summary>
    public interface ICachePolicy
    {
        /// <summary>
        /// Gets or sets the cleanup policy update interval (how often shall the cleanup wake up and adjust cache entries per policy)
        /// </summary>
        CacheTimeSpan CacheUpdateTimeInterval { get; set; }

        /// <summary>
        /// Gets the size of the Cache in Mb.
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        uint Size { get; }

        /// <summary>
        /// Is the cache roaming  capable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is roaming; otherwise, <c>false</c>.
        /// </value>
        bool IsRoaming { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is exempt from cleanups.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is cleanup exempt; otherwise, <c>false</c>.
        /// </value>
        bool IsCleanupExempt { get; }

        /// <summary>
        /// Gets the default expiry.
        /// </summary>
        /// <value>
        /// The default expiry (Number of seconds before exipiry).
        /// </value>
        int DefaultExpiry { get; }

        /// <summary>
        /// Gets a value indicating whether to enable dynamic cache resizing.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enable dynamic cache resizing]; otherwise, <c>false</c>.
        /// </value>
        bool EnableDynamicCacheResizing { get; }

        /// <summary>
        /// Gets the maximum size of the cache in bytes.
        /// </summary>
        /// <value>
        /// The maximum size of the cache in bytes.
        /// </value>
        int MaximumCacheSizeInBytes { get; }

        /// <summary>
        /// Gets the delay before cache resize check.
        /// </summary>
        /// <value>
        /// The delay before cache resize check in milli-seconds.
        /// </value>
        int DelayBeforeCacheResizeCheckInMilliseconds { get; }

        /// <summary>
        /// Gets the cache size increment per gb.
        /// </summary>
        /// <value>
        /// The cache size increment per gb in MBytes .
        /// </value>
        double CacheSizeIncrementPerGbInMBytes { get; }

        /// <summary>
        /// Gets the size of the cache dynamically allowed.
        /// </summary>
        /// <value>
        /// The size of the cache dynamically allowed.
        /// </value>
        double CacheDynamicallyAllowedSize { get; }

        /// <summary>
        /// Gets the size of the cache in bytes.
        /// </summary>
        /// <value>
        /// The size of the cache in bytes.
        /// </value>
        int SizeInBytes { get; }

        /// <summary>
        /// Gets the max retention time.
        /// </summary>
        /// <value>
        /// The max retention time in days.
        /// </value>
        int MaxRetentionTimeInDays { get; }

        /// <summary>
        /// Gets the size of the in memory cache.
        /// </summary>
        /// <value>
        /// The size of the in memory cache in bytes.
        /// </value>
        int InMemorySize { get; }

        /// <summary>
        /// Gets the retention cleanup period.
        /// </summary>
        /// <value>
        /// The retention cleanup period in days.
        /// </value>
        int RetentionCleanupPeriodInDays { get; }

        /// <summary>
        /// Gets the Sqlite Cache Flush Timer Min Period.
        /// </summary>
        /// <value>
        /// The Sqlite Cache Flush Timer Min Period.
        /// </value>
        int SqliteCacheFlushTimerMinPeriodInMilliseconds { get; }

        /// <summary>
        /// Gets the Sqlite Cache Flush Timer Max Period.
        /// </summary>
        /// <value>
        /// The Sqlite Cache Flush Timer Max Period.
        /// </value>
        int SqliteCacheFlushTimerMaxPeriodInMilliseconds { get; }

        /// <summary>
        /// Gets flag indicating whether test mode is turned on.
        /// </summary>
        /// <value>
        /// True if test mode is enabled, false otherwise.
        /// </value>
        bool IsTestMode { get; }
    }
}
