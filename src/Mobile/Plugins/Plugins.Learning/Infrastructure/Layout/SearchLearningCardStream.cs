/*
 * Searches learning resources by fetching pages through the query executor and keeping only
 * resources whose joined title, excerpt and topics contain every space-separated word of
 * SearchText, ignoring case. A blank SearchText clears the cards and blocks paging. The query
 * built by LoadCardsAsync is reused by LoadCardsOfNextPageAsync, and each fetch updates the shared
 * nextPage. Unlike the plain learning stream, extra pages are fetched only while no card has
 * matched yet. Search cards are built without highlight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugins.Learning.Infrastructure.Queries;
using Plugins.Learning.Models;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Analytics;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Favorites;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Queries;
using Shared.Core.Infrastructure.Topics;
using Shared.Core.Infrastructure.URLs;
using Shared.Core.Models;
using Shared.Core.ViewModels.Content;

namespace Plugins.Learning.Infrastructure.Layout
{
    public class SearchLearningCardStream : BaseLearningCardStream, ISearchLearningCardStream
    {
        private readonly IQueryExecutor<LearningQuery, LearningResources> queryExecutor;

        private LearningQuery query;
        /// <summary>
        /// Starts at 1 so paging looks possible before the first search; null means the last page
        /// was fetched.
        /// </summary>
        private int? nextPage = 1;

        public SearchLearningCardStream(IConfigurationManager configurationManager, IStrings strings, IUrls urls, ITopicsManager topicsManager, IAnalyticsManager analyticsManager,
                                        IQueryExecutor<LearningQuery, LearningResources> queryExecutor)
            : base(configurationManager, strings, urls, topicsManager, analyticsManager)
        {
            this.queryExecutor = queryExecutor;
        }

        public string SearchText { get; set; }

        public string QueryPath { get; set; }

        public override async Task LoadCardsAsync(bool bypassCache = false)
        {
            // A blank search shows no cards instead of an unfiltered list.
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                SetCards(null);
                return;
            }

            // Each new search restarts at page 1 with the same QueryPath.
            query = new LearningQuery(configurationManager, QueryPath, 1);
            query.BypassCache = bypassCache;

            var (title, path, cards) = await QueryCardsAsync(query);

            // Stops at the first page with any match. Example: pages 1 and 2 match nothing and
            // page 3 matches 2 resources, so 2 cards are set.
            while (cards.IsNullOrEmpty() && CanPageMoreCards())
            {
                query.Page = nextPage.Value;

                var queryResults = await QueryCardsAsync(query);
                cards.AddRange(queryResults.Cards);
            }

            // The message card marks the end of results and is skipped when nothing matched.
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
            // Also returns when LoadCardsAsync has not built a query, because it returned early on
            // a blank search.
            if (!CanPageMoreCards() || string.IsNullOrWhiteSpace(SearchText))
                return;

            query.Page = nextPage.Value;
            query.BypassCache = bypassCache;

            var (title, path, cards) = await QueryCardsAsync(query);

            while (cards.IsNullOrEmpty() && CanPageMoreCards())
            {
                query.Page = nextPage.Value;

                var queryResults = await QueryCardsAsync(query);
                cards.AddRange(queryResults.Cards);
            }

            if (cards.Any())
            {
                if (!CanPageMoreCards())
                {
                    cards.Add(CreateContributingMessageCard(path, title));
                }
                
                AppendCards(cards);
            }
            
            analyticsManager.TrackLoadMoreContentEvent(ServiceName);
        }

        private async Task<(string Title, string Path, List<ContentCardViewModel> Cards)> QueryCardsAsync(LearningQuery query)
        {
            var learningResources = await queryExecutor.ExecuteAsync(query);

            // Stored before filtering, so pages without matches still advance paging.
            nextPage = learningResources.NextPage;

            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                // Example: SearchText "swift basics" keeps a resource only if both "swift" and
                // "basics" occur somewhere in its title, excerpt or topics.
                learningResources = new LearningResources
                {
                    Title = learningResources.Title,
                    Path = learningResources.Path,
                    Page = learningResources.Page,
                    Value = learningResources.Value.Where(d =>
                                                            StringExtensions.ContainsAll(
                                                                StringExtensions.Concat(" ", d.Title, d.Excerpt, StringExtensions.Concat(" ", d.Topics)),
                                                                SearchText.Split(" "),
                                                                StringComparison.OrdinalIgnoreCase)
                                                            ).ToList(),
                    NextPage = learningResources.NextPage
                };
            }

            // Search results never use highlight cards.
            var cards = await CreateContentCardsAsync(learningResources.Value, false);

            return (learningResources.Title, learningResources.Path, cards);
        }
    }
}
