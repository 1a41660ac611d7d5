namespace Shared.Core.Infrastructure.Features
{
    using System;
    using System.Collections.Generic;

    using Shared.Core.Infrastructure.Configuration;
    using Shared.Core.Infrastructure.Logging;

    /// <summary>
    /// Feature service.
    /// </summary>
    public sealed class FeatureService : IFeatureService
    {
        private readonly IConfigurationManager configurationManager;
        private readonly ILogger logger;

        /// <summary>
        /// Runtime overrides take precedence over the manifest. Their ids compare case-sensitively,
        /// unlike the per-feature data, which ignores case.
        /// </summary>
        private readonly IDictionary<string, FeatureData> overriddenFeatureAvailability = new Dictionary<string, FeatureData>();

        /// <summary>
        /// Initializes a new instance of the <see cref="FeatureService" /> class.
        /// </summary>
        public FeatureService(IConfigurationManager configurationManager, ILogger logger)
        {
            this.configurationManager = configurationManager;
            this.logger = logger;
        }

        /// <summary>
        /// Determines whether featureId enabled.
        /// </summary>
        /// <param name="featureId">Determines whether featureId is true or false</param>
        /// <returns>whether featureId is true or false</returns>
        public bool IsFeatureEnabled(string featureId)
        {
            return this.IsFeatureEnabled(featureId, out Dictionary<string, string> data);
        }

        /// <summary>
        /// Determines whether featureId enabled.
        /// </summary>
        /// <param name="featureId">Determines whether featureId is true or false</param>
        /// <param name="data">Additional data set for the feature</param>
        /// <returns>whether featureId is true or false</returns>
        public bool IsFeatureEnabled(string featureId, out Dictionary<string, string> data)
        {
            // data is non-null on every return path, including the early false returns.
            data = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrWhiteSpace(featureId))
            {
                return false;
            }

            FeatureData featureData;
            // Overrides are checked first, so they apply even when the manifest is not loaded or
            // does not define the feature.
            if (this.overriddenFeatureAvailability.TryGetValue(featureId, out featureData))
            {
                this.logger.LogMessage("Configuration", LoggingLevel.Information, "Feature '{0}' availability has been overridden with value {1}", featureId, featureData.IsEnabled);
                // The caller receives the stored dictionary itself, so edits to it carry into
                // later lookups of this override.
                data = featureData.Data;
                return featureData.IsEnabled;
            }

            // Without a loaded manifest, any feature that is not overridden reads as disabled, and
            // nothing is logged.
            if (this.configurationManager?.Manifest?.Features == null)
            {
                return false;
            }

            Shared.Core.Infrastructure.Configuration.Manifest.Feature feature;

            if (!this.configurationManager.Manifest.Features.TryGetValue(featureId, out feature))
            {
                // An undefined feature is logged as a warning and treated as disabled.
                this.logger.LogMessage("Configuration", LoggingLevel.Warning, "Feature '{0}' is not defined.", featureId);
                return false;
            }

            return feature.IsEnabled;
        }

        /// <summary>
        /// Overrides availability for particular feature.
        /// </summary>
        /// <param name="featureId">The feature id which needs to be overriden</param>
        /// <param name="isEnabled">Whether feature should be enabled or not</param>
        /// <param name="data">Additional data set for the feature</param>
        public void SetFeatureAvailability(string featureId, bool isEnabled, Dictionary<string, string> data = null)
        {
            // The caller's dictionary is copied with a case-insensitive comparer. Input keys that
            // differ only by case make this copy throw ArgumentException.
            FeatureData featureData = new FeatureData()
            {
                IsEnabled = isEnabled,
                Data = data != null ? new Dictionary<string, string>(data, StringComparer.OrdinalIgnoreCase) : new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            };
            // Setting the same id again replaces the earlier override completely, including its
            // data.
            this.overriddenFeatureAvailability[featureId] = featureData;
        }

        /// <summary>
        /// Resets all overridden features to use the original/manifest value.
        /// </summary>
        public void ResetOverriddenFeatureAvailability()
        {
            // Clears every override at once, so all features go back to their manifest values.
            this.overriddenFeatureAvailability.Clear();
        }

        private class FeatureData
        {
            public bool IsEnabled { get; set; }

            public Dictionary<string, string> Data { get; set; }
        }
    }
}
