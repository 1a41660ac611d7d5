/*
 * Fetches learning resources once through a URL query and shows them as highlighted content cards.
 * The query is built from the Url property on each full load. Paging is never available, so the
 * next-page load does nothing. Whenever the single fetch returns at least one card, a contributing
 * message card using the response's title and path is appended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugins.Learning.Models;
using Shared.Core.Infrastructure.Analytics;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Queries;
using Shared.Core.Infrastructure.Topics;
using Shared.Core.Infrastructure.URLs;
using Shared.Core.ViewModels.Content;

namespace Plugins.Learning.Infrastructure.Layout
{
    public class UrlLearningCardStream : BaseLearningCardStream, IUrlLearningCardStream
    {
        private readonly IQueryExecutor<UrlQuery, LearningResources> learningQueryExecutor;

        private UrlQuery query;

        public UrlLearningCardStream(IConfigurationManager configurationManager, IStrings strings, IUrls urls, IQueryExecutor<UrlQuery, LearningResources> learningQueryExecutor,
                                     ITopicsManager topicsManager, IAnalyticsManager analyticsManager)
            : base(configurationManager, strings, urls, topicsManager, analyticsManager)
        {
            this.learningQueryExecutor = learningQueryExecutor;
        }

        public string Url { get; set; }

        public bool ShouldShowHighlight => true;

        /// <summary>
        /// The whole result comes from one response, so there is never a further page.
        /// </summary>
        public override bool CanPageMoreCards()
        {
            return false;
        }

        public override async Task LoadCardsAsync(bool bypassCache = false)
        {
            query = new UrlQuery(configurationManager, Url);
            query.BypassCache = bypassCache;

            var (title, path, cards) = await QueryCardsAsync(query);
            
            // With paging always off, this adds the message card whenever any card was returned.
            if (cards.Any() && !CanPageMoreCards())
            {
                cards.Add(CreateContributingMessageCard(path, title));
            }
            
            SetCards(cards);
        }

        /// <summary>
        /// No-op because CanPageMoreCards is always false.
        /// </summary>
        public override Task LoadCardsOfNextPageAsync(bool bypassCache = false)
        {
            return Task.CompletedTask;
        }

        private async Task<(string Title, string Path, List<ContentCardViewModel> Cards)> QueryCardsAsync(UrlQuery query)
        {
            var learningResources = await learningQueryExecutor.ExecuteAsync(query);
            
            // The response is used as is, with no topic or text filtering.
            var cards = await CreateContentCardsAsync(learningResources.Value, ShouldShowHighlight);

            return (learningResources.Title, learningResources.Path, cards);
        }
    }
}
