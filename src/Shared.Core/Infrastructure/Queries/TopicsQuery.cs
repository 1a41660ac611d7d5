/*
 * Query for the "TopicsEndpoint" source. Besides Replace and BypassCache it sends Market, so each
 * market gets its own cache entry.
 */
using Shared.Core.Infrastructure.Configuration;

namespace Shared.Core.Infrastructure.Queries
{
    [Query(DataSourceId = "TopicsEndpoint")]
    public class TopicsQuery : IAppendableSetQuery, ICacheBusterQuery
    {
        public TopicsQuery(IConfigurationManager configurationManager)
        {
            // Lowercased so the parameter and cache key don't vary with the case used in
            // configuration.
            Market = configurationManager.Market.ToLowerInvariant();
        }

        public bool Replace { get; set; }
        public string Market { get; }
        public bool BypassCache { get; set; }
    }
}
