using System.Diagnostics;

namespace Shared.Core.Infrastructure.Configuration.Manifest
{
    /// <summary>
    /// Class Cache.
    /// </summary>
    [DebuggerDisplay("Cache ID = {Id}")]
    public sealed class Cache
    {
        private readonly DictionaryConfigurationItem configurationItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="Cache"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        public Cache(DictionaryConfigurationItem item)
        {
            // A null item falls back to the shared empty dictionary, so every getter returns its
            // default instead of throwing.
            this.configurationItem = item ?? DictionaryConfigurationItem.Empty;
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string Id
        {
            // Set from the dictionary key by AppManifest or Feature, not read from the item
            // itself.
            get;
            internal set;
        }

        /// <summary>
        /// Gets the size.
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        public int Size
        {
            // Getters read the configuration on each call and keep nothing.
            get
            {
                return this.configurationItem.GetInt32("Size");
            }
        }

        /// <summary>
        /// Gets the default expiry.
        /// </summary>
        /// <value>
        /// The default expiry.
        /// </value>
        public int DefaultExpiry
        {
            get
            {
                // When DefaultExpiry is missing the result is -2, which differs from the 0 that
                // Size and ActiveDuration fall back to.
                return this.configurationItem.GetInt32("DefaultExpiry", -2);
            }
        }

        /// <summary>
        /// Gets the active start time.
        /// </summary>
        /// <value>
        /// The active start time.
        /// </value>
        public string ActiveStartTime
        {
            get
            {
                return this.configurationItem.GetString("ActiveStartTime");
            }
        }

        /// <summary>
        /// Gets the active duration.
        /// </summary>
        /// <value>
        /// The active duration.
        /// </value>
        public int ActiveDuration
        {
            get
            {
                return this.configurationItem.GetInt32("ActiveDuration");
            }
        }

        /// <summary>
        /// Gets the expire at time.
        /// </summary>
        /// <value>
        /// The expire at time.
        /// </value>
        public string ExpireAtTime
        {
            get
            {
                return this.configurationItem.GetString("ExpireAtTime");
            }
        }

        /// <summary>
        /// Gets the in memory size.
        /// </summary>
        /// <value>
        /// The in memory size.
        /// </value>
        public int InMemorySize
        {
            get
            {
                return this.configurationItem.GetInt32("InMemorySize", 0);
            }
        }

        /// <summary>
        /// Gets the size in bytes.
        /// </summary>
        /// <value>
        /// The size in bytes.
        /// </value>
        public int SizeInBytes
        {
            get
            {
                // SizeInBytes and MaxRetentionTimeDays fall back to -1 when missing.
                return this.configurationItem.GetInt32("SizeInBytes", -1);
            }
        }

        /// <summary>
        /// Gets the maximum retention time days.
        /// </summary>
        /// <value>
        /// The maximum retention time days.
        /// </value>
        public int MaxRetentionTimeDays
        {
            get
            {
                return this.configurationItem.GetInt32("MaxRetentionTimeDays", -1);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is roaming.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is roaming; otherwise, <c>false</c>.
        /// </value>
        public bool IsRoaming
        {
            get
            {
                return this.configurationItem.GetBool("IsRoaming", false);
            }
        }
    }
}
