using System.Collections.Generic;

namespace Shared.Core.Infrastructure.Localization 
{
    /// <summary>
    /// Interface for handling market and language features across a platform
    /// </summary>
    public interface IMarketization
    {
        /// <summary>
        /// Returns the default market to use in case of failures
        /// </summary>
        string FallbackMarket { get; }
        
        /// <summary>
        /// Sets the primary language for the device based on the current market
        /// </summary>
        void SetPrimaryLanguage();
        
        /// <summary>
        /// Gets the list of markets supported by this platform
        /// </summary>
        IList<MarketInfo> GetAllSupportedMarkets();
        
        /// <summary>
        /// Callback for notifying classes when a new market has been configured
        /// </summary>
        bool TryOnMarketUpdating(string market, out MarketInfo marketInfo, bool persistBetweenSessions = true);
        
        /// <summary>
        /// Callback for notifying classes when a new market has been configured
        /// </summary>
        bool TryOnMarketUpdating(MarketInfo marketInfo, bool persistBetweenSessions = true);
        
        /// <summary>
        /// Finds a market to show the user
        /// </summary>
        string GetCurrentMarket();
        
        /// <summary>
        /// Gets the market info for the currently selected market
        /// </summary>
        MarketInfo GetCurrentMarketInfo();

        /// <summary>
        /// Whether we should show the user a prompt to select a new market
        /// </summary>
        bool ShouldPromptUserForMarket();
        
        /// <summary>
        /// Gets a suggested new market for the user. Market and MarketInfo will be null if there is no suggested market
        /// </summary>
        MarketSuggestion GetMarketSuggestion();
        
        /// <summary>
        /// Is the passed market supported?
        /// </summary>
        bool IsSupportedMarket(string market);
    }
}
