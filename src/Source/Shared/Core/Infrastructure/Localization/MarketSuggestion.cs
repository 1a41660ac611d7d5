/*
 * Result of GetMarketSuggestion: a short recommended list plus all remaining supported markets,
 * both starting empty.
 */
using System.Collections.Generic;

namespace Shared.Core.Infrastructure.Localization
{
    public sealed class MarketSuggestion
    {
        public IList<MarketInfo> RecommendedMarkets { get; set; } = new List<MarketInfo>();

        public IList<MarketInfo> OtherMarkets { get; set; } = new List<MarketInfo>();
    }
}
