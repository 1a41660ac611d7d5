using System;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.DeviceInformation;
using Shared.Core.Infrastructure.Settings;

namespace Shared.Core.Infrastructure.Caching
{
	/// <summary>
	/// Each setting is read from the settings container on first access and then kept in a nullable
	/// field. Setters update the field and also persist the value to the container.
	/// </summary>
	public class CachePolicy : ICachePolicy
	{
		private static readonly int DefaultSizeInBytesWindows = 22020096; // 21 MB
		/// <summary>
		/// 3 * 1048576.
		/// </summary>
		private static readonly int DefaultSizeInBytes = 3145728; // 3 MB
		private static readonly int DefaultInMemorySize = 5;
		/// <summary>
		/// 24 * 60 * 60 seconds.
		/// </summary>
		private static readonly int DefaultDefaultExpiry = 86400; // One day in seconds
		private static readonly int DefaultMaxRetentionTimeInDays = 7;
		private static readonly int DefaultRetentionCleanupPeriodInDays = 1; // One day
		private static readonly int DefaultDelayBeforeCacheResizeCheckInMilliseconds = 2000;
        private static readonly int DefaultSqliteCacheFlushTimerMinPeriodInMilliseconds = 10000;
        private static readonly int DefaultSqliteCacheFlushTimerMaxPeriodInMilliseconds = 60000;
		private static readonly bool DefaultEnableDynamicCacheResizing = false;
		private static readonly double DefaultCacheSizeIncrementPerGbInMBytes = 1;
		/// <summary>
		/// Config values are applied only when cacheSettings is non-empty. Every assignment writes
		/// through to the settings container, so config overrides any value persisted earlier.
		/// </summary>
		public CachePolicy(DictionaryConfigurationItem cacheSettings, ISettingsContainer cacheSettingsContainer, IDeviceInformation deviceInformation)
		{
			this.CacheUpdateTimeInterval = new CacheTimeSpan();
			this.cacheSettingsContainer = cacheSettingsContainer;
			this.deviceInformation = deviceInformation;
			if (cacheSettings != null && cacheSettings.Count > 0)
			{
				// This must run before MaximumCacheSizeInBytes, because that setter clamps to the
				// current SizeInBytes.
				SizeInBytes = cacheSettings.GetInt32("SizeInBytes", DefaultSizeInBytes);
				MaximumCacheSizeInBytes = cacheSettings.GetInt32("MaximumCacheSizeInBytes", DefaultSizeInBytes);
				InMemorySize = cacheSettings.GetInt32("InMemorySize", DefaultInMemorySize);
				DefaultExpiry = cacheSettings.GetInt32("DefaultExpiry", DefaultDefaultExpiry);
				// The config keys carry a "Default" prefix, but the values are persisted under the
				// unprefixed names.
				MaxRetentionTimeInDays = cacheSettings.GetInt32("DefaultMaxRetentionTimeInDays", DefaultMaxRetentionTimeInDays);
				RetentionCleanupPeriodInDays = cacheSettings.GetInt32("DefaultRetentionCleanupPeriodInDays", DefaultRetentionCleanupPeriodInDays);
				// This is always reset to the class default and is never read from config.
				CacheSizeIncrementPerGbInMBytes = DefaultCacheSizeIncrementPerGbInMBytes;
				// These two are read without passing the class defaults, so those defaults do not
				// apply here.
				DelayBeforeCacheResizeCheckInMilliseconds = cacheSettings.GetInt32("DelayBeforeCacheResizeCheckInMilliseconds");
				EnableDynamicCacheResizing = cacheSettings.GetBool("EnableDynamicCacheResizing");
				SqliteCacheFlushTimerMinPeriodInMilliseconds = cacheSettings.GetInt32("SqliteCacheFlushTimerMinPeriodInMilliseconds", DefaultSqliteCacheFlushTimerMinPeriodInMilliseconds);
				SqliteCacheFlushTimerMaxPeriodInMilliseconds = cacheSettings.GetInt32("SqliteCacheFlushTimerMaxPeriodInMilliseconds", DefaultSqliteCacheFlushTimerMaxPeriodInMilliseconds);
			}
		}

		/// <summary>
		/// After the first read the cached field wins. Later changes made directly in the container
		/// are not seen by this instance.
		/// </summary>
		private int GetValue(string propertyName, ref int? currentValue, int defaultValue)
		{
			if (currentValue == null)
			{
				currentValue = cacheSettingsContainer.GetValueOrDefault<int>(propertyName, defaultValue);
			}

			return currentValue.Value;
		}


		private bool GetValue(string propertyName, ref bool? currentValue, bool defaultValue)
		{
			if (currentValue == null)
			{
				currentValue = cacheSettingsContainer.GetValueOrDefault<bool>(propertyName, defaultValue);
			}

			return currentValue.Value;
		}

		private double GetValue(string propertyName, ref double? currentValue, double defaultValue)
		{
			if (currentValue == null)
			{
				currentValue = cacheSettingsContainer.GetValueOrDefault<double>(propertyName, defaultValue);
			}

			return currentValue.Value;
		}

		/// <summary>
		/// The cached field is updated before persisting, so a read straight after a set returns
		/// value even if persisting fails.
		/// </summary>
		private void SetValue(string propertyName, ref int? currentValue, int value)
		{
			currentValue = value;
			cacheSettingsContainer.AddOrUpdateValue(propertyName, value);
		}



		private void SetValue(string propertyName, ref bool? currentValue, bool value)
		{
			currentValue = value;
			cacheSettingsContainer.AddOrUpdateValue(propertyName, value);
		}

		private void SetValue(string propertyName, ref double? currentValue, double value)
		{
			currentValue = value;
			cacheSettingsContainer.AddOrUpdateValue(propertyName, value);
		}



		/// <summary> 
		/// Cache interval update time span
		/// </summary>
		/// 
		public CacheTimeSpan CacheUpdateTimeInterval
		{
			get;
			set;
		}

		/// <summary>
		/// Size allocated for the cache persistence
		/// </summary>
		public uint Size
		{
			get;
			internal set;
		}

		/// <summary>
		/// Indicates if network provider is roaming
		/// </summary>
		/// <value></value>
		public bool IsRoaming { get; internal set; }

		/// <summary>
		/// Indicates if cleanup is exempt.
		/// </summary>
		public bool IsCleanupExempt
		{
			get;
			internal set;
		}

		/// <summary>
		/// Gets or sets the default expiry duration.
		/// </summary>
		/// <value>The default expiry.</value>
		public int DefaultExpiry
		{
			get
			{
				return GetValue("DefaultExpiry", ref this.defaultExpiry, CachePolicy.DefaultDefaultExpiry);
			}
			internal set
			{
				SetValue("DefaultExpiry", ref this.defaultExpiry, value);
			}
		}

		/// <summary>
		/// Indicates whether we are testing cache or not.
		/// </summary>
		public bool IsTestMode { get; internal set; }

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="CachePolicy"/> enable dynamic cache resizing.
		/// </summary>
		/// <value><c>true</c> if enable dynamic cache resizing; otherwise, <c>false</c>.</value>
		public bool EnableDynamicCacheResizing
		{
			get
			{
				return GetValue("EnableDynamicCacheResizing", ref this.enableDynamicCacheResizing, CachePolicy.DefaultEnableDynamicCacheResizing);
			}

			internal set
			{
				SetValue("EnableDynamicCacheResizing", ref this.enableDynamicCacheResizing, value);
			}
		}

		/// <summary>
		/// Gets or sets the maximum size of cache in bytes.
		/// </summary>
		/// <value>The maximum size of the cache in bytes.</value>
		public int MaximumCacheSizeInBytes
		{
			get
			{
				// When no value was ever stored, this falls back to the current SizeInBytes.
				return GetValue("MaximumCacheSizeInBytes", ref this.maximumCacheSizeInBytes, this.SizeInBytes);
			}
			internal set
			{
				// The value never drops below SizeInBytes. For example, with SizeInBytes 3145728,
				// setting 1000000 stores 3145728.
				SetValue("MaximumCacheSizeInBytes", ref this.maximumCacheSizeInBytes, Math.Max(value, this.SizeInBytes));
			}
		}

		/// <summary>
		/// Gets or sets the delay before cache resize check in milliseconds.
		/// </summary>
		/// <value>The delay before cache resize check in milliseconds.</value>
		public int DelayBeforeCacheResizeCheckInMilliseconds
		{
			get
			{
				return GetValue("DelayBeforeCacheResizeCheckInMilliseconds", ref this.delayBeforeCacheResizeCheckInMilliseconds, DefaultDelayBeforeCacheResizeCheckInMilliseconds);
			}
			internal set
			{
				SetValue("DelayBeforeCacheResizeCheckInMilliseconds", ref this.delayBeforeCacheResizeCheckInMilliseconds, value);
			}
		}

		/// <summary>
		/// Gets or sets the cache size increment per gb.
		/// </summary>
		/// <value>The cache size increment per gb.</value>
		public double CacheSizeIncrementPerGbInMBytes
		{
			get
			{
				return GetValue("CacheSizeIncrementPerGbInMBytes", ref this.cacheSizeIncrementPerGbInMBytes, CachePolicy.DefaultCacheSizeIncrementPerGbInMBytes);
			}
			internal set
			{
				SetValue("CacheSizeIncrementPerGbInMBytes", ref this.cacheSizeIncrementPerGbInMBytes, value);
			}
		}

		/// <summary>
		/// Gets or sets the cache dynamic allowed size.
		/// </summary>
		/// <value>The size of the cache dynamic allowed.</value>
		public double CacheDynamicallyAllowedSize
		{
			get
			{
				// Defaults to SizeInBytes widened to double. The value is stored under its own
				// key.
				return GetValue("CacheDynamicallyAllowedSize", ref this.cacheDynamicallyAllowedSize, this.SizeInBytes);
			}
			internal set
			{
				SetValue("CacheDynamicallyAllowedSize", ref this.cacheDynamicallyAllowedSize, value);
			}
		}

		/// <summary>
		/// Gets or sets the size in bytes.
		/// </summary>
		public int SizeInBytes
		{
			get
			{
				return GetValue("SizeInBytes", ref this.sizeInBytes, DefaultSizeInBytes);
			}
			internal set
			{
				SetValue("SizeInBytes", ref this.sizeInBytes, value);
			}
		}

		/// <summary>
		/// Gets or sets the max retention time in days.
		/// </summary>
		/// <value>The max retention time in days.</value>
		public int MaxRetentionTimeInDays
		{
			get
			{
				return GetValue("MaxRetentionTimeInDays", ref this.maxRetentionTimeInDays, DefaultMaxRetentionTimeInDays);
			}
			internal set
			{
				SetValue("MaxRetentionTimeInDays", ref this.maxRetentionTimeInDays, value);
			}
		}

		/// <summary>
		/// Gets or sets the size of the in memory.
		/// </summary>
		/// <value>The size of the in memory.</value>
		public int InMemorySize
		{
			get
			{
				return GetValue("InMemorySize", ref this.inMemorySize, DefaultInMemorySize);
			}
			internal set
			{
				SetValue("InMemorySize", ref this.inMemorySize, value);
			}
		}

		/// <summary>
		/// Gets or sets the retention cleanup period in days.
		/// </summary>
		/// <value>The retention cleanup period in days.</value>
		public int RetentionCleanupPeriodInDays
		{
			get
			{
				return GetValue("RetentionCleanupPeriodInDays", ref this.retentionCleanupPeriodInDays, DefaultRetentionCleanupPeriodInDays);
			}
			internal set
			{
				SetValue("RetentionCleanupPeriodInDays", ref this.retentionCleanupPeriodInDays, value);
			}
		}


/// <summary>
        /// Gets or sets the sqlite cache flush timer min period in miliseconds.
        /// </summary>
        /// <value>The sqlite cache flush timer min period in miliseconds.</value>
        public int SqliteCacheFlushTimerMinPeriodInMilliseconds
        {
            get
            {
                return GetValue("SqliteCacheFlushTimerMinPeriodInMilliseconds", ref this.sqliteCacheFlushTimerMinPeriodInMilliseconds, DefaultSqliteCacheFlushTimerMinPeriodInMilliseconds);
            }
            internal set
            {
                SetValue("SqliteCacheFlushTimerMinPeriodInMilliseconds", ref this.sqliteCacheFlushTimerMinPeriodInMilliseconds, value);
            }
        }

        /// <summary>
        /// Gets or sets the sqlite cache flush timer max period in miliseconds.
        /// </summary>
        /// <value>The sqlite cache flush timer max period in miliseconds.</value>
        public int SqliteCacheFlushTimerMaxPeriodInMilliseconds
        {
            get
            {
                return GetValue("SqliteCacheFlushTimerMaxPeriodInMilliseconds", ref this.sqliteCacheFlushTimerMaxPeriodInMilliseconds, DefaultSqliteCacheFlushTimerMaxPeriodInMilliseconds);
            }
            internal set
            {
                SetValue("SqliteCacheFlushTimerMaxPeriodInMilliseconds", ref this.sqliteCacheFlushTimerMaxPeriodInMilliseconds, value);
            }
        }
		private readonly ISettingsContainer cacheSettingsContainer;
		private readonly IDeviceInformation deviceInformation;
		private double? cacheDynamicallyAllowedSize;
		private double? cacheSizeIncrementPerGbInMBytes;
		private int? defaultExpiry;
		private int? delayBeforeCacheResizeCheckInMilliseconds;
		private bool? enableDynamicCacheResizing;
		private int? inMemorySize;
		private int? maxRetentionTimeInDays;
		private int? maximumCacheSizeInBytes;
		private int? retentionCleanupPeriodInDays;
		private int? sizeInBytes;
        private int? sqliteCacheFlushTimerMinPeriodInMilliseconds;
        private int? sqliteCacheFlushTimerMaxPeriodInMilliseconds;
	}
}
