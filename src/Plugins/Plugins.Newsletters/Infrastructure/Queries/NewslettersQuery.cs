/*
 * Request for one page of newsletters, bound to the NewslettersEndpoint data source. The market is
 * read once from configuration and lowercased with invariant rules. Page defaults to 0; the card
 * stream later sets Page and BypassCache.
 */
using System;
using Shared.Core.Infrastructure.Queries;
using Shared.Core.Infrastructure.Configuration;

namespace Plugins.Newsletters.Infrastructure.Queries
{
    [Query(DataSourceId = "NewslettersEndpoint")]
    public class NewslettersQuery : IAppendableSetQuery, ICacheBusterQuery
    {
        public NewslettersQuery(IConfigurationManager configurationManager, int page = 0)
        {
            Page = page;
            Market = configurationManager.Market.ToLowerInvariant();
        }

        public bool Replace
        {
            get;
            set;
        }

        public string Market { get; }
        public bool BypassCache { get; set;  }
        public int Page { get; set;  }
    }
}
