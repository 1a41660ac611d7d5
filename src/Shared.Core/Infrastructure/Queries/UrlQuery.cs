/*
 * Query for the "UrlEndpoint" source. The caller's URL is sent as a parameter next to Replace and
 * BypassCache, so each distinct URL is cached separately.
 */
using Shared.Core.Infrastructure.Configuration;

namespace Shared.Core.Infrastructure.Queries
{
    [Query(DataSourceId = "UrlEndpoint")]
    public class UrlQuery : IAppendableSetQuery, ICacheBusterQuery
    {
        public UrlQuery(IConfigurationManager configurationManager, string url)
        {
            Url = url;
        }

        public bool Replace { get; set; }

        public string Url { get; }

        public bool BypassCache { get; set; }
    }
}
