/*
 * Immutable pair of region and language display names that MarketInfoExtensions formats into a
 * market's display string.
 */
namespace Shared.Core.Infrastructure.Localization
{
    public sealed class LocalizedMarketName
    {
        public LocalizedMarketName(string region, string language)
        {
            this.Region = region;
            this.Language = language;
        }

        public string Region { get; }

        public string Language { get; }
    }
}
