/*
 * Card stream for the fake-news source: it fetches one page of entries with FakeNewsQuery and
 * shows them as cards with highlights enabled, and it never pages further.
 */
using System.Threading.Tasks;
using Plugins.News.Infrastructure.Queries;
using Plugins.News.Models;
using Shared.Core.Infrastructure.Analytics;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Queries;
using Shared.Core.Infrastructure.Topics;

namespace Plugins.News.Infrastructure.Layout
{
	public class FakeNewsCardStream : BaseNewsCardStream, IFakeNewsCardStream
	{
		FakeNewsQuery query;
		readonly IQueryExecutor<FakeNewsQuery, NewsEntries> newsQueryExecutor;

		public FakeNewsCardStream(IConfigurationManager configurationManager, IStrings strings, ITopicsManager topicsManager, IAnalyticsManager analyticsManager, IQueryExecutor<FakeNewsQuery, NewsEntries> newsQueryExecutor) : base(configurationManager, strings, topicsManager, analyticsManager)
		{
			this.newsQueryExecutor = newsQueryExecutor;
		}

		/// <summary>
		/// A new query is built on every load, so BypassCache affects only this call. A null result
		/// gives an empty list from the base class, which still replaces the current cards.
		/// </summary>
		public override async Task LoadCardsAsync(bool bypassCache = false)
		{
			query = new FakeNewsQuery(configurationManager);
			query.BypassCache = bypassCache;
			var results = await newsQueryExecutor.ExecuteAsync(query);
			var cards = await CreateContentCardsAsync(results?.Value, true);
			SetCards(cards);
		}

		/// <summary>
		/// Always false, so callers never ask for a next page; LoadCardsOfNextPageAsync does
		/// nothing to match.
		/// </summary>
		public override bool CanPageMoreCards()
		{
			return false;
		}

		public override Task LoadCardsOfNextPageAsync(bool bypassCache = false)
		{
			//Test Cards return no more cards, no need to load next set.
			return Task.CompletedTask;
		}

    }
}
