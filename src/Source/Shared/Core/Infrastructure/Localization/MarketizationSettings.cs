/*
 * Process-wide static switches that change how Marketization detects, derives and suggests
 * markets.
 */
namespace Shared.Core.Infrastructure.Localization
{
    public static class MarketizationSettings
    {
        public static bool DisablePrimaryLanguageOverride { get; set; }

        public static bool SkipMarketDetectionAndSuggestion { get; set; }
    }
}
