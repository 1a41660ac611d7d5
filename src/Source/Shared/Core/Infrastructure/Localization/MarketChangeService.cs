/*
 * Coordinates market changes. Each setter runs under one async lock and asks IMarketization to
 * apply the new market. Only when that reports an actual change does it reinitialize
 * configuration, reset overridden feature availability and raise MarketChanged.
 * SetupInitialMarketAsync resolves the starting market and always runs these same notification
 * steps.
 */
using System;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Async;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Features;

namespace Shared.Core.Infrastructure.Localization
{
    public class MarketChangeService : IMarketChangeService
    {
        private readonly IConfigurationManager configurationManager;
        private readonly IMarketization marketization;
        private readonly IFeatureService featureService;
        /// <summary>
        /// Serializes the three public operations so that two market changes cannot interleave
        /// their update and notification steps.
        /// </summary>
        private readonly AsyncLock asyncLock = new AsyncLock();

        public MarketChangeService(IConfigurationManager configurationManager, IMarketization marketization, IFeatureService featureService)
        {
            this.configurationManager = configurationManager;
            this.marketization = marketization;
            this.featureService = featureService;
        }

        public event EventHandler<MarketInfo> MarketChanged;

        public string Market => this.marketization.GetCurrentMarket();

        public async Task SetCurrentMarketAsync(string market, bool persistBetweenSessions = true)
        {
            using (await this.asyncLock.LockAsync())
            {
                MarketInfo marketInfo;
                // With Marketization, an unsupported market throws NotSupportedException here, so
                // such a call never reaches the notification step.
                if (this.marketization.TryOnMarketUpdating(market, out marketInfo, persistBetweenSessions))
                {
                    await this.OnMarketChangedAsync(marketInfo);
                }
            }
        }

        public async Task SetCurrentMarketAsync(MarketInfo marketInfo, bool persistBetweenSessions = true)
        {
            using (await this.asyncLock.LockAsync())
            {
                if (this.marketization.TryOnMarketUpdating(marketInfo, persistBetweenSessions))
                {
                    await this.OnMarketChangedAsync(marketInfo);
                }
            }
        }

        public async Task SetupInitialMarketAsync()
        {
            using (await this.asyncLock.LockAsync())
            {
                this.marketization.SetPrimaryLanguage();
                // Unlike the setters, this notifies even when the resolved market did not change.
                await this.OnMarketChangedAsync(this.marketization.GetCurrentMarketInfo(), loadFlights: false);
            }
        }

        private async Task OnMarketChangedAsync(MarketInfo marketInfo, bool loadFlights = true)
        {
            // Because of ConfigureAwait(false), the feature reset and the MarketChanged handlers
            // may run on a thread-pool thread rather than the caller's context.
            await this.configurationManager.InitializeAsync().ConfigureAwait(false);
            this.featureService.ResetOverriddenFeatureAvailability();
            this.MarketChanged?.Invoke(this, marketInfo);
        }
    }
}
