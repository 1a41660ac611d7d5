/*
 * Loads a single, unpaged list of people cards from a URL supplied through Init. LoadCardsAsync
 * builds a UrlQuery from that URL and runs it through the injected executor. It turns the returned
 * items into cards with highlights on, and when any cards come back it adds a contributing-message
 * card built from the response's path and title.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugins.People.Infrastructure;
using Plugins.People.Infrastructure.Layout;
using Plugins.People.Models;
using Shared.Core.Infrastructure.Analytics;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Queries;
using Shared.Core.Infrastructure.Topics;
using Shared.Core.Infrastructure.URLs;
using Shared.Core.ViewModels.Content;

namespace Plugins.People.Infrastructure.Layout
{
    public class UrlPeopleCardStream : BasePeopleCardStream, IUrlPeopleCardStream
    {
        private UrlQuery query;
        private readonly IQueryExecutor<UrlQuery, PeopleResponses> peopleQueryExecutor;
        public UrlPeopleCardStream(IConfigurationManager configurationManager, IStrings strings, IUrls urls, IQueryExecutor<UrlQuery, PeopleResponses> peopleQueryExecutor, ITopicsManager topicsManager, IAnalyticsManager analyticsManager) : base(configurationManager, strings, urls, topicsManager, analyticsManager)
        {
            this.peopleQueryExecutor = peopleQueryExecutor;
        }

        public string Url { get; private set; }
        public bool ShouldShowHighlight
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Must be called before LoadCardsAsync, which reads Url to build the query.
        /// </summary>
        public void Init(string url)
        {
            Url = url;
        }

        /// <summary>
        /// With paging off, the contributing card is added after every non-empty load, and
        /// LoadCardsOfNextPageAsync does nothing.
        /// </summary>
        public override bool CanPageMoreCards()
        {
            return false;
        }

        public override async Task LoadCardsAsync(bool bypassCache = false)
        {
            // A new query is built on each load, so BypassCache applies only to that call.
            query = new UrlQuery(configurationManager, Url);
            query.BypassCache = bypassCache;
            var (title, path, cards) = await QueryCardsAsync(query);
            if (cards.Any() && !CanPageMoreCards())
            {
                cards.Add(CreateContributingMessageCard(path, title));
            }

            SetCards(cards);
        }

        public override Task LoadCardsOfNextPageAsync(bool bypassCache = false)
        {
            return Task.CompletedTask;
        }

        private async Task<(string title, string path, List<ContentCardViewModel> cards)> QueryCardsAsync(UrlQuery query)
        {
            var people = await peopleQueryExecutor.ExecuteAsync(query);
            // The response's NextPage is ignored because this stream never pages.
            var ccs = await CreateContentCardsAsync(people.Value, ShouldShowHighlight);
            return (people.Title, people.Path, ccs);
        }
    }
}
