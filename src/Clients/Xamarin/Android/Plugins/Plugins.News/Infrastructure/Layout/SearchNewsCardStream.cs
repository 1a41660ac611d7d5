/*
 * News card stream that keeps only the entries matching every word of SearchText. LoadCardsAsync
 * builds a NewsQuery that LoadCardsOfNextPageAsync reuses, so a first load must come before
 * paging. QueryCardsAsync records the server's next page before filtering, so paging follows the
 * server even when a page has no matches. Cards are built without highlights.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugins.News.Infrastructure.Queries;
using Plugins.News.Models;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Analytics;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Queries;
using Shared.Core.Infrastructure.Topics;
using Shared.Core.ViewModels.Content;

namespace Plugins.News.Infrastructure.Layout
{
	public class SearchNewsCardStream : BaseNewsCardStream, ISearchNewsCardStream
	{
		NewsQuery query;
		readonly IQueryExecutor<NewsQuery, NewsEntries> newsQueryExecutor;
		private int? nextPage = 1;

		public SearchNewsCardStream(IConfigurationManager configurationManager, IStrings strings, ITopicsManager topicsManager, IAnalyticsManager analyticsManager, IQueryExecutor<NewsQuery, NewsEntries> newsQueryExecutor) : base(configurationManager, strings, topicsManager, analyticsManager)
		{
			this.newsQueryExecutor = newsQueryExecutor;
		}

		public string SearchText { get; set; }

		public string QueryPath { get; set; }

		public override async Task LoadCardsAsync(bool bypassCache = false)
		{
			// Blank search text clears the stream with null and sends no query.
			if (string.IsNullOrWhiteSpace(SearchText))
			{
				SetCards(null);
				return;
			}

			query = new NewsQuery(configurationManager, QueryPath);
			query.BypassCache = bypassCache;

			var (title, path, cards) = await QueryCardsAsync(query);

			// Unlike the topic stream, this tops up only until one match is found or the pages run
			// out.
			while (cards.IsNullOrEmpty() && CanPageMoreCards())
			{
				query.Page = nextPage.Value;
				var (_, _, result) = await QueryCardsAsync(query);
				cards.AddRange(result);
			}

			if (cards.Any() && !CanPageMoreCards())
			{
				cards.Add(CreateContributingMessageCard(path, title));
			}

			SetCards(cards);
		}

		public override bool CanPageMoreCards()
		{
			return nextPage.HasValue;
		}

		public override async Task LoadCardsOfNextPageAsync(bool bypassCache = false)
		{
			if (!CanPageMoreCards() || string.IsNullOrWhiteSpace(SearchText))
			{
				return;
			}

			query.Page = nextPage.Value;
			query.BypassCache = bypassCache;

			var (title, path, cards) = await QueryCardsAsync(query);

			while (cards.IsNullOrEmpty() && CanPageMoreCards())
			{
				query.Page = nextPage.Value;
				var (_, _, result) = await QueryCardsAsync(query);
				cards.AddRange(result);
			}

			if (cards.Any())
			{
				if (!CanPageMoreCards())
				{
					cards.Add(CreateContributingMessageCard(path, title));
				}
				AppendCards(cards);
			}

			// Tracked even when no matching cards were appended.
			analyticsManager.TrackLoadMoreContentEvent(ServiceName);
		}

		private async Task<(string Title, string Path, List<ContentCardViewModel> Cards)> QueryCardsAsync(NewsQuery query)
		{
			var newsEntries = await newsQueryExecutor.ExecuteAsync(query);
			nextPage = newsEntries.NextPage;
			if (!string.IsNullOrWhiteSpace(SearchText))
			{

				// Each entry's title, excerpt and topics are combined with StringExtensions.Concat
				// and must pass ContainsAll for every space-separated search word, ignoring case.
				// For example, "rain Paris" needs both words somewhere in that text.
				newsEntries = new NewsEntries
				{
					Title = newsEntries.Title,
					Path = newsEntries.Path,
					Page = newsEntries.Page,
					Value = newsEntries.Value
									   .Where(d => StringExtensions.Concat(" ", d.Title, d.Excerpt, StringExtensions.Concat(" ", d.Topics))
												    .ContainsAll(
													                SearchText.Split(" "),
																	System.StringComparison.OrdinalIgnoreCase)
									   )
									   .ToList(),
					NextPage = newsEntries.NextPage
				};
			}

			var cards = await CreateContentCardsAsync(newsEntries.Value, false);
			return (newsEntries.Title, newsEntries.Path, cards);
		}
	}
}
