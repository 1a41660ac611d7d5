/*
 * Exposes the current market and a MarketChanged event. SetCurrentMarketAsync takes a string or a
 * MarketInfo and keeps the market between sessions unless told not to.
 */
using System;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Localization 
{
    public interface IMarketChangeService
    {
        event EventHandler<MarketInfo> MarketChanged;
        string Market { get; }

        Task SetCurrentMarketAsync(string market, bool persistBetweenSessions = true);
        Task SetCurrentMarketAsync(MarketInfo marketInfo, bool persistBetweenSessions = true);
        Task SetupInitialMarketAsync();
    }
}
