/*
 * Wraps a root DictionaryConfigurationItem and exposes typed views over it. Simple properties read
 * their key again on each access. Features, data sources, caches and networking settings are built
 * once, on first access, through Lazy fields. Data sources and caches merge the manifest's
 * top-level entries with those declared under each feature, so reading either one also forces
 * Features to be built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Shared.Core.Infrastructure.Configuration.Manifest
{
    /// <summary>
    /// Class AppManifest.
    /// </summary>
    public sealed class AppManifest
    {
        private readonly Lazy<List<Cache>> caches;
        private readonly DictionaryConfigurationItem configurationItem;
        private readonly Lazy<List<DataSource>> dataSources;
        private readonly Lazy<Dictionary<string, Feature>> features;
        private readonly Lazy<Networking> networkSettings;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppManifest"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        public AppManifest(DictionaryConfigurationItem item)
        {
            this.configurationItem = item;

            // A Lazy built from a factory alone uses its thread-safe default mode. Concurrent
            // first reads build the list only once, and an exception thrown by the factory is
            // cached and rethrown on every later read.
            this.dataSources = new Lazy<List<DataSource>>(() =>
            {
                return this.GetDataSources();
            });

            this.caches = new Lazy<List<Cache>>(() =>
            {
                return this.GetCaches();
            });

            this.features = new Lazy<Dictionary<string, Feature>>(() =>
            {
                return this.GetFeatures();
            });

            this.networkSettings = new Lazy<Networking>(() =>
            {
                // GetDictionary returns the shared empty item when there is no Networking key, so
                // every Networking property falls back to its own default.
                return new Networking(this.configurationItem.GetDictionary("Networking"));
            });
        }

        /// <summary>
        /// Gets the application identifier.
        /// </summary>
        /// <value>
        /// The application identifier.
        /// </value>
        public string AppId
        {
            get
            {
                return this.configurationItem.GetString("AppID");
            }
        }

        /// <summary>
        /// Gets the application number.
        /// </summary>
        /// <value>
        /// The application number.
        /// </value>
        public int AppNumber
        {
            get
            {
                // A missing AppNumber gives an empty string, which makes int.Parse throw. A value
                // of "17" gives 17.
                return int.Parse(this.configurationItem.GetString("AppNumber"), NumberFormatInfo.InvariantInfo);
            }
        }

        /// <summary>
        /// Gets the application version.
        /// </summary>
        /// <value>
        /// The application version.
        /// </value>
        public Version AppVersion
        {
            get
            {
                // Version.Parse needs at least major.minor: "1.2.3" parses, while an empty or
                // missing value throws.
                return Version.Parse(this.configurationItem.GetString("AppVersion"));
            }
        }

        /// <summary>
        /// Gets the splash image.
        /// </summary>
        /// <value>
        /// The splash image.
        /// </value>
        public string SplashImage
        {
            get
            {
                return this.configurationItem.GetString("SplashImage");
            }
        }

        /// <summary>
        /// Gets the features.
        /// </summary>
        /// <value>
        /// The features.
        /// </value>
        public IDictionary<string, Feature> Features
        {
            get
            {
                return this.features.Value;
            }
        }

        internal IList<DataSource> DataSources
        {
            get
            {
                return this.dataSources.Value;
            }
        }

        internal IList<Cache> Caches
        {
            get
            {
                return this.caches.Value;
            }
        }

        internal Networking Networking
        {
            get
            {
                return this.networkSettings.Value;
            }
        }

        private Dictionary<string, Feature> GetFeatures()
        {
            // Keys are compared case-insensitively, so two feature keys differing only in case,
            // such as "News" and "news", make ToDictionary throw. Each Feature's Id is taken from
            // its key.
            return this.configurationItem.GetDictionary("Features")
                .ToDictionary(x => x.Key, x => new Feature(x.Value as DictionaryConfigurationItem) { Id = x.Key }, StringComparer.OrdinalIgnoreCase);
        }

        private List<DataSource> GetDataSources()
        {
            List<DataSource> result = new List<DataSource>();

            // Top-level data sources come first, then each feature's own, in enumeration order.
            // Ids are not de-duplicated, so an id declared at both levels appears twice.
            foreach (var kvp in this.configurationItem.GetDictionary("DataSources"))
            {
                DataSource dataSource = new DataSource(kvp.Value as DictionaryConfigurationItem);
                dataSource.Id = kvp.Key;
                result.Add(dataSource);
            }

            // Includes data sources from every feature without checking IsEnabled.
            foreach (Feature feature in this.Features.Values)
            {
                result.AddRange(feature.DataSources);
            }

            return result;
        }

        private List<Cache> GetCaches()
        {
            List<Cache> result = new List<Cache>();

            foreach (var kvp in this.configurationItem.GetDictionary("Caches"))
            {
                Cache cache = new Cache(kvp.Value as DictionaryConfigurationItem);
                cache.Id = kvp.Key;
                result.Add(cache);
            }

            // Same merge as for data sources: feature caches are appended after the top-level
            // caches, from every feature whether enabled or not.
            foreach (Feature feature in this.Features.Values)
            {
                result.AddRange(feature.Caches);
            }

            return result;
        }
    }
}
