/*
 * Query for the news data source, holding a path, a page number that starts at 1, and the market
 * lowercased once at construction. The streams change Page between requests.
 */
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Queries;

namespace Plugins.News.Infrastructure.Queries
{
	[Query(DataSourceId = "NewsEndpoint")]
	public class NewsQuery : IAppendableSetQuery, ICacheBusterQuery
	{
		public NewsQuery(IConfigurationManager configurationManager, string path, int page = 1)
		{
			Path = path;
			Page = page;
			Market = configurationManager.Market.ToLowerInvariant();
		}

		public bool Replace { get; set; }

		public string Market { get; }

		public bool BypassCache { get; set; }

		public string Path { get; set; }

		public int Page { get; set; }
	}
}
