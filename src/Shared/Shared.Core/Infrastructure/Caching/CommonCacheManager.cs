/*
 * Creates the single ICache and hands it out. InitializeCacheAsync builds a CachePolicy from the
 * CacheConfiguration dictionary, the settings container and device information. It then creates
 * the cache from the root folder, the settings and the SQLite platform strategy. On the first run
 * after an upgrade the cache folder is wiped once before creation; if creation throws, the folder
 * is wiped and creation is tried one more time. Once a cache exists, a background task resizes it
 * when the policy allows and then runs cleaning. GetCache and GetCacheAsync only return the stored
 * field.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.DeviceInformation;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.FileSystem;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Settings;
using Shared.Core.Infrastructure.Sqlite;

namespace Shared.Core.Infrastructure.Caching
{
    public sealed class CommonCacheManager : ICacheManager
    {
        /// <summary>
        /// Null until InitializeCacheAsync succeeds, and reset to null at the start of each call to
        /// it.
        /// </summary>
        private ICache cache;

        /// <summary>
        /// The Lazy wrappers defer resolving each dependency until one of the properties below
        /// first reads Value.
        /// </summary>
        private readonly Lazy<IConfigurationManager> configurationManager;
        private readonly Lazy<ISettingsContainer> settingsContainer;
        private readonly Lazy<IFolderWrapper> rootFolder;
        private readonly Lazy<ISqlitePlatformStrategy> sqliteplatformStrategy;
        private readonly bool isFirstRunAfterUpgrade;

        /// <summary>
        /// Ensures the upgrade wipe happens at most once per instance, even if InitializeCacheAsync
        /// runs again.
        /// </summary>
        private bool cacheDeletedAfterUpgrade;

        public CommonCacheManager(Lazy<IConfigurationManager> configurationManager, Lazy<ISqlitePlatformStrategy> sqliteplatformStrategy, Lazy<ISettingsContainer> settingsContainer, Lazy<IFolderWrapper> rootFolder, bool isFirstRunAfterUpgrade = false)
        {
            this.configurationManager = configurationManager;
            this.sqliteplatformStrategy = sqliteplatformStrategy;
            this.settingsContainer = settingsContainer;
            this.rootFolder = rootFolder;
            this.isFirstRunAfterUpgrade = isFirstRunAfterUpgrade;
        }

        private IConfigurationManager ConfigurationManager => this.configurationManager.Value;

        private ISettingsContainer SettingsContainer => this.settingsContainer.Value;

        private IFolderWrapper RootFolder => this.rootFolder.Value;

        private ISqlitePlatformStrategy SqliteplatformStrategy => this.sqliteplatformStrategy.Value;

        /// <summary>
        /// When the cache is not ready, this logs an error and breaks into an attached debugger,
        /// then still returns null.
        /// </summary>
        public ICache GetCache()
        {
            if (this.cache == null)
            {
                Logger.Instance.LogMessage("Caching", LoggingLevel.Error, "Cache is null. InitializeCacheAsync() has not completed or was not called");
                Debugger.Break();
            }

            return this.cache;
        }

        /// <summary>
        /// Completes at once with whatever GetCache returns; it does not wait for an initialization
        /// in progress.
        /// </summary>
        public Task<ICache> GetCacheAsync()
        {
            return Task.FromResult(this.GetCache());
        }

        public async Task<ICache> InitializeCacheAsync()
        {
            // Custom may be null, in which case CachePolicy receives a null dictionary.
            CachePolicy cachePolicy = new CachePolicy(this.ConfigurationManager.Custom?.GetDictionary("CacheConfiguration"), this.SettingsContainer, new MobileDeviceInformation());
            // Cleared so that the finally below starts maintenance only for a cache created by
            // this call.
            this.cache = null;
            try
            {
                if (this.isFirstRunAfterUpgrade && !this.cacheDeletedAfterUpgrade)
                {
                    // Destroy the current cache and rebuild it.
                    await DestroyCacheRootFolderAsync(this.RootFolder);
                    this.cacheDeletedAfterUpgrade = true;
                }

                try
                {
                    this.cache = await Cache.CreateAsync(cachePolicy, this.RootFolder, this.SettingsContainer, this.SqliteplatformStrategy, "cache", "images", "cache.db");
                }
                catch (Exception ex)
                {
                    // The first failure is logged and not rethrown. The folder is then wiped, and
                    // any exception from the retry leaves this method.
                    Logger.Instance.LogMessage("Caching", LoggingLevel.Error, ex, (string)null);
                    await DestroyCacheRootFolderAsync(this.RootFolder).ConfigureAwait(false);
                    this.cache = await Cache.CreateAsync(cachePolicy, this.RootFolder, this.SettingsContainer, this.SqliteplatformStrategy, "cache", "images", "cache.db");
                }

                return this.cache;
            }
            catch (FileNotFoundException ex)
            {
                throw new Exception("Cache Initialization on Retry attempt throws FileNotFoundException", ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new Exception("Cache Initialization on Retry attempt throws UnauthorizedAccessException", ex);
            }
            finally
            {
                // The cache is non-null only if one of the CreateAsync calls succeeded, so
                // maintenance never starts after a failed initialization.
                if (this.cache != null)
                {
                    InitializeMaintenanceTask(this.cache);
                }
            }
        }

        /// <summary>
        /// Fire-and-forget: the resize, when enabled, completes before the cleaning pass starts,
        /// and any fault is logged rather than reaching the caller.
        /// </summary>
        private static void InitializeMaintenanceTask(ICache cache)
        {
            Task.Run(async () =>
            {
                if (cache.Policy.EnableDynamicCacheResizing)
                {
                    await cache.UpdateCacheAllowedSizeInBytesAsync().ConfigureAwait(false);
                }

                await cache.ExecuteCleaningAsync().ConfigureAwait(false);
            }).LogAndContinueOnFaulted();
        }

        /// <summary>
        /// Only FileNotFoundException and UnauthorizedAccessException are handled here; the latter
        /// is logged and swallowed, so the caller carries on with the folder possibly still
        /// present. Other exceptions propagate.
        /// </summary>
        private static async Task DestroyCacheRootFolderAsync(IFolderWrapper rootFolder)
        {
            try
            {
                IFolderWrapper cacheFolder = await rootFolder.CreateOrOpenFolderAsync("cache");
                if (cacheFolder != null)
                {
                    await cacheFolder.DeleteAsync();
                }
            }
            catch (FileNotFoundException)
            {
                // Nothing to delete.
            }
            catch (UnauthorizedAccessException e)
            {
                Logger.Instance.LogMessage("Caching", LoggingLevel.Error, e, "Exception occurred while trying to delete the cache folder.");
            }
        }
    }
}
