/*
 * Paged news card stream with optional topic and date filtering. LoadCardsAsync builds a fresh
 * NewsQuery and fills the stream, and LoadCardsOfNextPageAsync reuses that same query object, so
 * it must follow a first load. Both send every page through QueryCardsAsync, which records the
 * server's next page in nextPage, filters the entries and builds the cards; a null nextPage ends
 * paging. Once paging ends with at least one card, a contributing-message card built from the page
 * title and path closes the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugins.News.Infrastructure.Queries;
using Plugins.News.Models;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Analytics;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Favorites;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Queries;
using Shared.Core.Infrastructure.Topics;
using Shared.Core.Models;
using Shared.Core.ViewModels.Content;

namespace Plugins.News.Infrastructure.Layout
{
	public class NewsCardStream : BaseNewsCardStream, INewsCardStream
	{
		NewsQuery query;
		readonly IQueryExecutor<NewsQuery, NewsEntries> newsQueryExecutor;
		readonly IFavoritesManager favoritesManager;

		/// <summary>
		/// Becomes null once the server reports no further page or the date filter cuts the list
		/// short.
		/// </summary>
		private int? nextPage = 1;
		public DateTimeOffset FromDateTime { get; set; } = DateTimeOffset.MinValue;
		public DateTimeOffset ToDateTime { get; set; } = DateTimeOffset.MaxValue;

		public NewsCardStream(IConfigurationManager configurationManager, IStrings strings, ITopicsManager topicsManager, IAnalyticsManager analyticsManager, IQueryExecutor<NewsQuery, NewsEntries> newsQueryExecutor, IFavoritesManager favoritesManager) : base(configurationManager, strings, topicsManager, analyticsManager)
		{
			this.newsQueryExecutor = newsQueryExecutor;
			this.favoritesManager = favoritesManager;
		}

		public string QueryPath { get; set; }

		public bool ShouldShowHighlight => true;

		public override bool CanPageMoreCards()
		{
			return nextPage.HasValue;
		}

		public override async Task LoadCardsAsync(bool bypassCache = false)
		{
			query = new NewsQuery(configurationManager, QueryPath);
			query.BypassCache = bypassCache;

			var (title, path, cards) = await QueryCardsAsync(query);

			// Keeps fetching until at least 10 cards are gathered or the pages run out. For
			// example, 4 cards with next page 2, followed by 7 more, gives 11 and stops.
			while ((cards.IsNullOrEmpty() || cards.Count < 10) && CanPageMoreCards())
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

		public override async Task LoadCardsOfNextPageAsync(bool bypassCache = false)
		{
			if (!CanPageMoreCards())
			{
				return;
			}

			query.Page = nextPage.Value;
			query.BypassCache = bypassCache;

			var (title, path, cards) = await QueryCardsAsync(query);

			while ((cards.IsNullOrEmpty() || cards.Count < 10) && CanPageMoreCards())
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

			// Tracked whenever paging was possible, even if the new pages gave no cards.
			analyticsManager.TrackLoadMoreContentEvent(ServiceName);
		}

		private async Task<(string Title, string Path, List<ContentCardViewModel> Cards)> QueryCardsAsync(NewsQuery query)
		{
			var result = await newsQueryExecutor.ExecuteAsync(query);
			nextPage = result.NextPage;

			// If a path is not provided, filter news items by topic
			if (QueryPath == null)
			{
				// Without a path, entries are narrowed to the user's favourite topics that list
				// the news service, unless there are none or the OnlyContains check on "Fake"
				// holds. Entries with no topics, entries passing OnlyContains for the app topic,
				// and entries sharing a favourite topic are kept.
				var favoriteNewsTopics =
					favoritesManager.GetFavoriteTopics()
					                .Where(topic => topic.Services?.Any(service => service.Name == ServiceName) == true)
					                .Select(topic => topic.Name);

				if (!favoriteNewsTopics.IsNullOrEmpty() && !favoriteNewsTopics.OnlyContains("Fake"))
				{
					var appTopic = await topicsManager.GetAppTopicAsync();

					result = new NewsEntries
					{
						Title = result.Title,
						Path = result.Path,
						Page = result.Page,
						Value = result.Value
									  .Where(d => d.Topics.IsNullOrEmpty() || d.Topics.OnlyContains(appTopic.Name) || d.Topics.Intersect(favoriteNewsTopics).Any())
									  .ToList(),
						NextPage = result.NextPage
					};
				}
			}


			// Entries newer than ToDateTime are skipped. The first entry older than FromDateTime,
			// or one with no published time, since both lifted comparisons are then false, stops
			// the scan and ends paging. With FromDateTime three days back, entries 1, 2 and 5 days
			// old keep the first two.
			var filteredNews = new List<NewsEntry>();
			foreach (var newsEntry in result.Value)
			{
				if ((DateTimeOffset?)newsEntry.PublishedDateTime > ToDateTime)
				{
					continue;
				}

				if ((DateTimeOffset?)newsEntry.PublishedDateTime >= FromDateTime)
				{
					filteredNews.Add(newsEntry);
				}
				else
				{
					nextPage = null;
					break;
				}
			}

			var cards = await CreateContentCardsAsync(filteredNews, ShouldShowHighlight);
			return (result.Title, result.Path, cards);
		}
	}
}
