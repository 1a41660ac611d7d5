/*
 * Loads people cards for QueryPath and filters them on the device by SearchText, keeping items
 * whose text contains the search terms. A blank search clears the cards without querying. Paging
 * follows the server's NextPage even when a whole page is filtered out, and the fill loops
 * continue only while nothing has matched yet. LoadCardsAsync must run before
 * LoadCardsOfNextPageAsync, which reuses its query.
 */
using Plugins.People.Infrastructure.Queries;
using Plugins.People.Models;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Analytics;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Extensions;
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
    public class SearchPeopleCardStream : BasePeopleCardStream, ISearchPeopleCardStream
    {
        private PeopleQuery query;
        private readonly IQueryExecutor<PeopleQuery, PeopleResponses> queryExecutor;
        private int? nextPage = 1;

        public SearchPeopleCardStream(IConfigurationManager configurationManager, IStrings strings, IUrls urls, ITopicsManager topicsManager, IAnalyticsManager analyticsManager, IQueryExecutor<PeopleQuery, PeopleResponses> queryExecutor) : base(configurationManager, strings, urls, topicsManager, analyticsManager)
        {
            this.queryExecutor = queryExecutor;
        }

        public string SearchText { get; set; }

        public string QueryPath { get; set; }

        public override async Task LoadCardsAsync(bool bypassCache = false)
        {
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                SetCards(null);
                return;
            }

            // The request depends only on QueryPath; SearchText is applied afterwards to each
            // response.
            query = new PeopleQuery(configurationManager, QueryPath);
            query.BypassCache = bypassCache;
            var result = await QueryCardsAsync(query);
            string title = result.title;
            string path = result.path;
            List<ContentCardViewModel> cards = result.cards;
            // Unlike PeopleCardStream, which fills to ten cards, this loop stops at the first page
            // with any match. Example: if pages 1 and 2 match nothing and page 3 matches 2 items,
            // 2 cards are set.
            while (cards.IsNullOrEmpty() && CanPageMoreCards())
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
            // No further page is loaded for a blank search, even when more pages exist.
            if (!CanPageMoreCards() || string.IsNullOrWhiteSpace(SearchText))
            {
                return;
            }
            query.Page = nextPage.Value;
            query.BypassCache = bypassCache;
            var result = await QueryCardsAsync(query);
            string title = result.title;
            string path = result.path;
            List<ContentCardViewModel> cards = result.cards;
            while (cards.IsNullOrEmpty() && CanPageMoreCards())
            {
                query.Page = nextPage.Value;
                var cards2 = (await QueryCardsAsync(query)).cards;
                cards.AddRange(cards2);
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

        private async Task<(string title, string path, List<ContentCardViewModel> cards)> QueryCardsAsync(PeopleQuery query)
        {
            var people = await queryExecutor.ExecuteAsync(query);
            // Taken from the unfiltered response, so a page with no matches still advances paging.
            nextPage = people.NextPage;
            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                // Each item's name and bio, or a collection's title and excerpt, plus its topics
                // are joined with spaces into one text. The item is kept when ContainsAll matches
                // that text against the search split on spaces, ignoring case; for example "jane
                // physics" gives the terms "jane" and "physics". Title, path, page number and
                // NextPage carry over unchanged.
                people = new PeopleResponses
                {
                    Title = people.Title,
                    Path = people.Path,
                    Page = people.Page,
                    Value = people.Value.Where(p => " ".Concat(p is PeopleProfile profile ? profile.Name : (p as PeopleCollectionSnapshot).Title,
                                                               p is PeopleProfile profile1 ? profile1.Bio : (p as PeopleCollectionSnapshot).Excerpt,
                                                               StringExtensions.Concat(" ", p.Topics))
                                            .ContainsAll(SearchText.Split(" "), System.StringComparison.OrdinalIgnoreCase)).ToList(),
                    NextPage = people.NextPage
                };
            }
            // Search cards are built with ShouldShowHighlight false, so any highlight data is
            // attached but not flagged for display.
            var ccs = await CreateContentCardsAsync(people.Value, false);
            return (people.Title, people.Path, ccs);
        }
    }
}
