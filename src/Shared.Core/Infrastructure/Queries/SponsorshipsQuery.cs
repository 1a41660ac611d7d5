/*
 * Query for the "SponsorshipsEndpoint" source. Its Replace and BypassCache properties become its
 * URL parameters and cache key.
 */
using Shared.Core.Infrastructure.Configuration;

namespace Shared.Core.Infrastructure.Queries
{
    [Query(DataSourceId = "SponsorshipsEndpoint")]
    public class SponsorshipsQuery : IAppendableSetQuery, ICacheBusterQuery
    {
        public SponsorshipsQuery(IConfigurationManager configurationManager)
        {
        }

        public bool Replace { get; set; }
        public bool BypassCache { get; set; }
    }
}
