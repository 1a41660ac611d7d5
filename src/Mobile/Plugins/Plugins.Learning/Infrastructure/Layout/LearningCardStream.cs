/*
 * Loads learning resources page by page through a query executor and turns them into content cards
 * for a card stream. LoadCardsAsync starts a fresh query at page 1. LoadCardsOfNextPageAsync
 * reuses that same query object for later pages. Both keep fetching until at least ten cards are
 * gathered or the response reports no next page. Each QueryCardsAsync call updates the shared
 * nextPage field, which in turn drives CanPageMoreCards. When no QueryPath is set, results are
 * narrowed to the user's favorite topics for this service, and once paging ends a contributing
 * message card follows the last real cards.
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
    public class LearningCardStream : BaseLearningCardStream, ILearningCardStream
    {
        private readonly IUrls urls;
        private readonly IQueryExecutor<LearningQuery, LearningResources> learningQueryExecutor;
        private readonly IFavoritesManager favoritesManager;

        /// <summary>
        /// Created by LoadCardsAsync and dereferenced by LoadCardsOfNextPageAsync, so
        /// LoadCardsAsync must have run before the next-page load.
        /// </summary>
        private LearningQuery query;
        /// <summary>
        /// Starts at 1 so paging looks possible before any load; it becomes null once a response
        /// carries no next page.
        /// </summary>
        private int? nextPage = 1;

        public LearningCardStream(IConfigurationManager configurationManager,
                                  IStrings strings,
                                  IUrls urls,
                                  IQueryExecutor<LearningQuery, LearningResources> learningQueryExecutor,
                                  ITopicsManager topicsManager,
                                  IFavoritesManager favoritesManager,
                                  IAnalyticsManager analyticsManager)
            : base(configurationManager, strings, urls, topicsManager, analyticsManager)
        {
            this.urls = urls;
            this.learningQueryExecutor = learningQueryExecutor;
            this.favoritesManager = favoritesManager;
        }

        public string QueryPath { get; set; }

        public bool ShouldShowHighlight => true;

        public override async Task LoadCardsAsync(bool bypassCache = false)
        {
            // A new query on every full load restarts at page 1 and drops any earlier paging
            // position.
            query = new LearningQuery(configurationManager, QueryPath, 1);
            query.BypassCache = bypassCache;

            var (title, path, cards) = await QueryCardsAsync(query);

            // Example: page 1 yields 4 cards after filtering and page 2 yields 7, so the list
            // reaches 11 and the loop stops; if NextPage comes back null first, fewer cards are
            // kept.
            while ((cards.IsNullOrEmpty() || cards.Count < 10) && CanPageMoreCards())
            {
                // nextPage was just set by the previous QueryCardsAsync call.
                query.Page = nextPage.Value;

                var queryResults = await QueryCardsAsync(query);
                // Only the cards of extra pages are kept; title and path stay those of the first
                // page fetched.
                cards.AddRange(queryResults.Cards);
            }

            // An empty result gets no message card, and the card is added only after the final
            // page.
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
            // Also stops a second load after the last page, when the message card has already been
            // appended.
            if (!CanPageMoreCards())
                return;

            query.Page = nextPage.Value;
            query.BypassCache = bypassCache;

            var (title, path, cards) = await QueryCardsAsync(query);

            while ((cards.IsNullOrEmpty() || cards.Count < 10) && CanPageMoreCards())
            {
                query.Page = nextPage.Value;

                var queryResults = await QueryCardsAsync(query);
                cards.AddRange(queryResults.Cards);
            }

            // An empty batch appends nothing, but the load-more event is still tracked below.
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
            var learningResources = await learningQueryExecutor.ExecuteAsync(query);

            // Set before filtering, so a page filtered down to nothing still advances paging.
            nextPage = learningResources.NextPage;

            // The favorites filter applies only to the stream without a QueryPath.
            if (QueryPath == null)
            {
                // Favorite topics count only if one of their services has this stream's
                // ServiceName.
                var favoriteLearningTopics = favoritesManager
                                            .GetFavoriteTopics()
                                            .Where(topic => topic.Services?.Any(service => service.Name == ServiceName) == true)
                                            .Select(topic => topic.Name);

                // With no matching favorites, the page passes through unfiltered.
                if (!favoriteLearningTopics.IsNullOrEmpty())
                {
                    Topic appTopic = await topicsManager.GetAppTopicAsync();
                    // Keeps a resource if it has no topics, if its topics pass OnlyContains for
                    // the app topic's name, or if it shares a topic with a favorite.
                    learningResources = new LearningResources
                    {
                        Title = learningResources.Title,
                        Path = learningResources.Path,
                        Page = learningResources.Page,
                        Value = learningResources.Value.Where(r => r.Topics.IsNullOrEmpty() || r.Topics.OnlyContains(appTopic.Name) ||
                                                            r.Topics.Intersect(favoriteLearningTopics).Any())
                                                        .ToList(),
                        NextPage = learningResources.NextPage
                    };
                }
            }

            var cards = await CreateContentCardsAsync(learningResources.Value, ShouldShowHighlight);

            return (learningResources.Title, learningResources.Path, cards);
        }
    }
}
