/*
 * Loads paged people cards for the path in QueryPath, filling each load until it holds at least
 * ten cards or the server reports no next page. Every response updates the shared nextPage field,
 * which CanPageMoreCards reads, so the fill loops and the paging guard depend on QueryCardsAsync
 * having run. LoadCardsAsync replaces the card list and must run before LoadCardsOfNextPageAsync,
 * which reuses its query and appends. A contributing-message card closes the list once the last
 * page has been read.
 */
using Plugins.People.Infrastructure.Queries;
using Plugins.People.Models;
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
using Shared.Core.ViewModels.Content;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugins.People.Infrastructure.Layout
{
    public class PeopleCardStream : BasePeopleCardStream, IPeopleCardStream
    {
        private PeopleQuery query;
        private readonly IQueryExecutor<PeopleQuery, PeopleResponses> peopleQueryExecutor;
        private readonly IFavoritesManager favoritesManager;
        /// <summary>
        /// Starts at 1 so paging counts as possible before the first response; a later null means
        /// the last page was reached.
        /// </summary>
        private int? nextPage = 1;

        public PeopleCardStream(IConfigurationManager configurationManager, IStrings strings, IUrls urls, IQueryExecutor<PeopleQuery, PeopleResponses> peopleQueryExecutor, ITopicsManager topicsManager, IFavoritesManager favoritesManager, IAnalyticsManager analyticsManager) : base(configurationManager, strings, urls, topicsManager, analyticsManager)
        {
            this.peopleQueryExecutor = peopleQueryExecutor;
            this.favoritesManager = favoritesManager;
        }

        public bool ShouldShowHighlight
        {
            get
            {
                return true;
            }
        }

        public string QueryPath { get; set; }

        public override async Task LoadCardsAsync(bool bypassCache = false)
        {
            // A fresh query starts again at page 1 and carries the current market.
            query = new PeopleQuery(configurationManager, QueryPath);
            query.BypassCache = bypassCache;
            var result = await QueryCardsAsync(query);
            string title = result.title;
            string path = result.path;
            List<ContentCardViewModel> cards = result.cards;
            // Example: page 1 yields 4 cards with NextPage 2, then page 2 yields 7 more for a
            // total of 11, and the loop stops. Title and path stay those of the first page.
            while ((cards.IsNullOrEmpty() || cards.Count < 10) && CanPageMoreCards())
            {
                query.Page = nextPage.Value;
                var cards2 = (await QueryCardsAsync(query)).cards;
                cards.AddRange(cards2);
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
            if (!CanPageMoreCards())
            {
                return;
            }
            // Reuses the query from LoadCardsAsync, so only the page number and cache flag change
            // between requests.
            query.Page = nextPage.Value;
            query.BypassCache = bypassCache;
            var result = await QueryCardsAsync(query);
            string title = result.title;
            string path = result.path;
            List<ContentCardViewModel> cards = result.cards;
            while ((cards.IsNullOrEmpty() || cards.Count < 10) && CanPageMoreCards())
            {
                query.Page = nextPage.Value;
                var cards2 = (await QueryCardsAsync(query)).cards;
                cards.AddRange(cards2);
            }

            // An empty result appends nothing, but the load-more event is still tracked.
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

        private async Task<(string title, string path, List<ContentCardViewModel> cards)> QueryCardsAsync(PeopleQuery query)
        {
            var people = await peopleQueryExecutor.ExecuteAsync(query);
            // Stored before the cards are built, so the callers' loops see the new paging state.
            nextPage = people.NextPage;
            var ccs = await CreateContentCardsAsync(people.Value, ShouldShowHighlight);
            return (people.Title, people.Path, ccs);
        }
    }
}
