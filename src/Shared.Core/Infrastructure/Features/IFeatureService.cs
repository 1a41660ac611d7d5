/*
 * Feature flag lookup and overriding, keyed by string feature ID, plus an enum that names known
 * features.
 */
using System.Collections.Generic;

namespace Shared.Core.Infrastructure.Features
{
    /// <summary>
    /// Defines all feature names for easy access when applicable
    /// </summary>
    public enum FeatureType
    {
        Sponsorships,
        TopicPromoCards,
        PromptToRate,
        WelcomeExperience
    }

    public interface IFeatureService
    {
        bool IsFeatureEnabled(string featureId);

        /// <summary>
        /// This overload also hands back the feature's key-value data through the out dictionary.
        /// </summary>
        bool IsFeatureEnabled(string featureId, out Dictionary<string, string> data);

        void ResetOverriddenFeatureAvailability();

        void SetFeatureAvailability(string featureId, bool isEnabled, Dictionary<string, string> data = null);
    }
}
