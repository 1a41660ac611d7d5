using System.Diagnostics;

namespace Shared.Core.Infrastructure.Configuration.Manifest
{
    /// <summary>
    /// Information about a data source.
    /// </summary>
    [DebuggerDisplay("Data Source ID = {Id}")]
    public sealed class DataSource
    {
        private readonly DictionaryConfigurationItem configurationItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSource"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        public DataSource(DictionaryConfigurationItem item)
        {
            // A null item falls back to the shared empty dictionary, so the defaults below apply.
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
            get;
            internal set;
        }

        /// <summary>
        /// Gets the enable.
        /// </summary>
        /// <value>
        /// The enable.
        /// </value>
        public bool Enable
        {
            get
            {
                // A data source with no Enable key counts as enabled. This is the opposite of
                // Feature.IsEnabled, which defaults to false.
                return this.configurationItem.GetBool("Enable", true);
            }
        }

        /// <summary>
        /// Gets the cache identifier.
        /// </summary>
        /// <value>
        /// The cache identifier.
        /// </value>
        public string CacheId
        {
            get
            {
                // The key is spelled "CacheID", not the property name. The same applies to
                // "URLTemplate" below.
                return this.configurationItem.GetString("CacheID");
            }
        }

        /// <summary>
        /// Gets a value indicating whether [disable version parameter].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [disable version parameter]; otherwise, <c>false</c>.
        /// </value>
        public bool DisableVersionParam
        {
            get
            {
                return this.configurationItem.GetBool("DisableVersionParam", false);
            }
        }

        /// <summary>
        /// Gets a value indicating whether [use cookies].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use cookies]; otherwise, <c>false</c>.
        /// </value>
        public bool UseCookies
        {
            get
            {
                return this.configurationItem.GetBool("UseCookies", false);
            }
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public string Type
        {
            get
            {
                // Falls back to "GET" when Type is missing.
                return this.configurationItem.GetString("Type", "GET");
            }
        }

        /// <summary>
        /// Gets the URL template.
        /// </summary>
        /// <value>
        /// The URL template.
        /// </value>
        public string UrlTemplate
        {
            get
            {
                return this.configurationItem.GetString("URLTemplate");
            }
        }

        /// <summary>
        /// Gets the payload template.
        /// </summary>
        /// <value>
        /// The payload template.
        /// </value>
        public string PayloadTemplate
        {
            get
            {
                return this.configurationItem.GetString("PayloadTemplate");
            }
        }

        /// <summary>
        /// Gets the data format.
        /// </summary>
        /// <value>
        /// The data format.
        /// </value>
        public string DataFormat
        {
            get
            {
                return this.configurationItem.GetString("DataFormat");
            }
        }

        /// <summary>
        /// Gets a value indicating whether [honor server expiry].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [honor server expiry]; otherwise, <c>false</c>.
        /// </value>
        public bool HonorServerExpiry
        {
            get
            {
                // Defaults to true when the key is absent.
                return this.configurationItem.GetBool("HonorServerExpiry", true);
            }
        }

        /// <summary>
        /// Gets the ignorable error codes for instrumentation.
        /// </summary>
        /// <value>
        /// The ignorable error codes for instrumentation.
        /// </value>
        public string IgnorableErrorCodesForInstrumentation
        {
            get
            {
                return this.configurationItem.GetString("IgnorableErrorCodesForInstrumentation");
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
                // Falls back to 300 when missing, unlike Cache.DefaultExpiry, which falls back to
                // -2.
                return this.configurationItem.GetInt32("DefaultExpiry", 300);
            }
        }

        /// <summary>
        /// Gets the cache control.
        /// </summary>
        /// <value>
        /// The cache control.
        /// </value>
        public CacheControlType CacheControl
        {
            get
            {
                // Enum.Parse is case-sensitive here. An unknown name, or a CacheControl item that
                // is not a string (read back as an empty string), throws ArgumentException.
                return this.configurationItem.HasItem("CacheControl") ?
                    (CacheControlType)System.Enum.Parse(typeof(CacheControlType), this.configurationItem.GetString("CacheControl")) :
                    CacheControlType.Normal;
            }
        }
    }
}
