using System;

namespace Shared.Core.Infrastructure.Configuration.Manifest
{
    internal sealed class Networking
    {
        private readonly DictionaryConfigurationItem configurationItem;
        private int? maxConcurrentCount;

        private int retryCount;
        private int retryDelay;
        private int timeout;

        /// <summary>
        /// Initializes a new instance of the <see cref="Networking"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        public Networking(DictionaryConfigurationItem item)
        {
            this.configurationItem = item ?? DictionaryConfigurationItem.Empty;

            // A value of -1 marks a field as not yet read. A configured value of -1 cannot be told
            // apart from this marker, so such a field is looked up again on every call.
            this.timeout = -1;
            this.retryDelay = -1;
            this.retryCount = -1;
            this.maxConcurrentCount = null;
        }

        /// <summary>
        /// Gets the timeout.
        /// </summary>
        /// <value>
        /// The timeout.
        /// </value>
        public int Timeout
        {
            get
            {
                if (this.timeout == -1)
                {
                    // Falls back to 30 when Timeout is missing.
                    this.timeout = this.configurationItem.GetInt32("Timeout", 30);
                }

                return this.timeout;
            }
        }

        /// <summary>
        /// Gets the retry delay.
        /// </summary>
        /// <value>
        /// The retry delay.
        /// </value>
        public int RetryDelay
        {
            get
            {
                if (this.retryDelay == -1)
                {
                    // Raised to at least 10. A configured 5 gives 10, and a missing value gives
                    // 30.
                    this.retryDelay = Math.Max(this.configurationItem.GetInt32("RetryDelay", 30), 10);
                }

                return this.retryDelay;
            }
        }

        /// <summary>
        /// Gets the retry count.
        /// </summary>
        /// <value>
        /// The retry count.
        /// </value>
        public int RetryCount
        {
            get
            {
                if (this.retryCount == -1)
                {
                    this.retryCount = this.configurationItem.GetInt32("RetryCount", 0);
                }

                return this.retryCount;
            }
        }

        /// <summary>
        /// Gets the maximum concurrent count.
        /// </summary>
        /// <value>
        /// The maximum concurrent count.
        /// </value>
        public int? MaxConcurrentCount
        {
            get
            {
                int? configCount = this.configurationItem.GetInt32("MaxConcurrentCount");
                // Only a positive value is stored. A configured 0 or a missing key leaves the
                // earlier value, which starts as null.
                if (configCount > 0)
                {
                    this.maxConcurrentCount = configCount;
                }

                return this.maxConcurrentCount;
            }
        }
    }
}
