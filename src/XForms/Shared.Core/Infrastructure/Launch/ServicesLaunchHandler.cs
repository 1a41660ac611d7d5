/*
 * Applies service settings carried by launch URI parameters, in a fixed order: market first, then
 * features to enable, then features to disable, then the cache. Each step runs only when its
 * parameter is present, and each step is independent of the others. The market step awaits the
 * market change service. The cache step resolves the cache manager through the service locator at
 * the time it is needed.
 */
using System;
using System.Threading.Tasks;

using Shared.Core.Infrastructure.Caching;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Features;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Logging;

namespace Shared.Core.Infrastructure.Launch
{
    /// <summary>
    /// Launch handler that handles protocol parameters for service-based parameters, such as market or
    /// features.
    /// </summary>
    public class ServicesLaunchHandler : ILaunchHandler
    {
        private IFeatureService featureService;
        private IMarketization marketization;
        private IMarketChangeService marketChangeService;

        public ServicesLaunchHandler(IFeatureService featureService, IMarketization marketization, IMarketChangeService marketChangeService)
        {
            this.featureService = featureService;
            this.marketization = marketization;
            this.marketChangeService = marketChangeService;
        }

        public async Task HandleLaunchParametersAsync(ProtocolParts protocol)
        {
            // Parse the Market Parameter. For example, SetMarket=en-US will set the current market to en-US
            var proposedMarket = protocol.GetParameter("SetMarket");
            if (!string.IsNullOrWhiteSpace(proposedMarket))
            {
                Logger.Instance.LogMessage(nameof(ServicesLaunchHandler), LoggingLevel.Information, "{0} parameter value is '{1}', setting market", "SetMarket", proposedMarket);
                // The market changes only when it is supported and differs from the current one,
                // compared ignoring case. An unsupported market and a repeat of the current market
                // both take the else branch, so both log this warning.
                if (marketization.IsSupportedMarket(proposedMarket) && !String.Equals(proposedMarket, marketization.GetCurrentMarket(), StringComparison.OrdinalIgnoreCase))
                {
                    // This flag is set before the awaited call, so it is already false while
                    // SetCurrentMarketAsync runs.
                    MarketizationSettings.DisablePrimaryLanguageOverride = false;
                    await marketChangeService.SetCurrentMarketAsync(proposedMarket, persistBetweenSessions: true);
                }
                else
                {
                    Logger.Instance.LogMessage(nameof(ServicesLaunchHandler), LoggingLevel.Warning, "Market '{0}' is not supported.", proposedMarket);
                }
            }
            
            // Parse the feature parameters, each a comma separated list of features to enable or disable
            if (protocol.HasParameter("EnableFeature"))
            {
                // Split(',') keeps empty entries and surrounding spaces. For example, "A,,B"
                // yields "A", "", "B", and each entry is passed to the feature service unchanged.
                var featureArray = protocol.GetParameter("EnableFeature").Split(',');
                foreach (var feature in featureArray)
                {
                    Logger.Instance.LogMessage(nameof(ServicesLaunchHandler), LoggingLevel.Information, "{0} parameter value is '{1}', enabling feature", "EnableFeature", feature);
                    // Sub-arguments are looked up by each feature's name and passed with the
                    // enable call.
                    var arguments = protocol.GetParameterSubArguments(feature);
                    featureService.SetFeatureAvailability(feature, true, arguments);
                }
            }

            if (protocol.HasParameter("DisableFeature"))
            {
                var featureArray = protocol.GetParameter("DisableFeature").Split(',');
                foreach (var feature in featureArray)
                {
                    Logger.Instance.LogMessage(nameof(ServicesLaunchHandler), LoggingLevel.Information, "{0} parameter value is '{1}', disabling feature", "DisableFeature", feature);
                    // Disabling passes no sub-arguments.
                    featureService.SetFeatureAvailability(feature, false);
                }
            }

            if (protocol.ShouldClearCache())
            {
                Logger.Instance.LogMessage(nameof(ServicesLaunchHandler), LoggingLevel.Information, "{0} parameter value is true, clearing cached data", "ClearCache");
                // Any failure while getting or clearing the cache is logged and not rethrown, so a
                // cache error cannot fail the launch handling.
                try
                {
                    ICache cache = await Locator.Instance.Resolve<ICacheManager>().GetCacheAsync();
                    // The in-memory cache is cleared before the stored data is deleted.
                    cache.ClearMemoryCache();
                    cache.ForceDeleteAllData();
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogMessage(nameof(ServicesLaunchHandler), LoggingLevel.Error, ex, "Not able to clear cached data");
                }
            }
        }
    }
}
