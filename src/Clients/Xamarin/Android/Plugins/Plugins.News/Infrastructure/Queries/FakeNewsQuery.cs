/*
 * Query for the fake-news data source, carrying the lowercased configured market plus the replace
 * and cache-bypass flags that the streams set on each load.
 */
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Queries;

namespace Plugins.News.Infrastructure.Queries
{
	[Query(DataSourceId = "FakeNewsEndpoint")]
	public class FakeNewsQuery : IAppendableSetQuery, ICacheBusterQuery
	{
		public FakeNewsQuery(IConfigurationManager configurationManager)
		{
			Market = configurationManager.Market.ToLowerInvariant();
		}

		public bool Replace { get; set; }

		public string Market { get; }

		public bool BypassCache { get; set; }
	}
}
