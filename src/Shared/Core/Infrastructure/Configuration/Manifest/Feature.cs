using System.Collections.Generic;

namespace Shared.Core.Infrastructure.Configuration.Manifest
{
    /// <summary>
    /// Information about a feature.
    /// </summary>
    public sealed class Feature
    {
        private readonly DictionaryConfigurationItem configurationItem;

        private List<Cache> caches;
        private List<DataSource> dataSources;

        /// <summary>
        /// Initializes a new instance of the <see cref="Feature"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        public Feature(DictionaryConfigurationItem item)
        {
            // The item is stored as given, with no fallback to Empty.
            this.configurationItem = item;
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string Id
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabled
        {
            get
            {
                // Reads the key "Enabled", which defaults to false when missing.
                return this.configurationItem.GetBool("Enabled");
            }
        }

        /// <summary>
        /// Gets the data sources.
        /// </summary>
        /// <value>
        /// The data sources.
        /// </value>
        public IList<DataSource> DataSources
        {
            get
            {
                // Built on first access and cached. Later changes to the underlying dictionary do
                // not show up in this list.
                if (this.dataSources == null)
                {
                    this.dataSources = new List<DataSource>();

                    foreach (var kvp in this.configurationItem.GetDictionary("DataSources"))
                    {
                        DataSource dataSource = new DataSource(kvp.Value as DictionaryConfigurationItem);
                        dataSource.Id = kvp.Key;
                        this.dataSources.Add(dataSource);
                    }
                }

                return this.dataSources;
            }
        }

        /// <summary>
        /// Gets the caches.
        /// </summary>
        /// <value>
        /// The caches.
        /// </value>
        public IList<Cache> Caches
        {
            get
            {
                // Built once and cached, like DataSources.
                if (this.caches == null)
                {
                    this.caches = new List<Cache>();

                    foreach (var kvp in this.configurationItem.GetDictionary("Caches"))
                    {
                        Cache cache = new Cache(kvp.Value as DictionaryConfigurationItem);
                        cache.Id = kvp.Key;
                        this.caches.Add(cache);
                    }
                }

                return this.caches;
            }
        }
    }
}
