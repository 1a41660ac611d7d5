/*
 * Drives the news card streams against in-memory pages through DispatchProxy fakes, where each
 * interface a stream needs answers calls by method name from a lambda. The constructor registers
 * string, navigator and URL fakes in a new locator. Each test fills pages before it builds a
 * stream, and the executor fake serves those pages by number while recording each page it is asked
 * for. Assertions read card counts, paging state, requested pages and titles, and the trailing
 * contributing card shows as its URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Plugins.News.Infrastructure.Layout;
using Plugins.News.Infrastructure.Queries;
using Plugins.News.Models;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Analytics;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Favorites;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.Queries;
using Shared.Core.Infrastructure.Topics;
using Shared.Core.Infrastructure.URLs;
using Shared.Core.Models;
using Shared.Core.ViewModels.Content;
using Xunit;

namespace Azure.Tests
{
    /// <summary>The rules of the news streams: paging, the date window, the followed-topics filter and search.</summary>
    public class NewsStreamRuleTests
    {
        /// <summary>
        /// Static, so entry times and the date window are offsets from one shared instant and the
        /// hour arithmetic lines up.
        /// </summary>
        private static readonly DateTime Now = DateTime.UtcNow;
        private readonly List<int> requestedPages = new List<int>();
        private readonly List<FavoriteTopic> favorites = new List<FavoriteTopic>();
        private Dictionary<int, NewsEntries> pages;

        public NewsStreamRuleTests()
        {
            // xUnit builds a new instance for each test, so each test gets its own locator holding
            // only these fakes.
            Locator.Instance = new Locator();
            Locator.Instance.RegisterSingleton(Fake<IStrings>((name, args) => name));
            Locator.Instance.RegisterSingleton(Fake<INavigator>((name, args) => null));
            // Only GetContributingUrl gets an answer: its path and title arguments form the URL
            // that the last card of a stream carries.
            Locator.Instance.RegisterSingleton(Fake<IUrls>((name, args) => name == nameof(IUrls.GetContributingUrl) ? $"https://contribute.example/{args[0]}?title={args[1]}" : null));
        }

        [Fact]
        public async Task PagingFillsTenCardsThenLoadsOnePageAMoreAndStopsAtTheLastPageWithTheContributingCard()
        {
            // With six, six and two entries, page 1 alone gives 6 cards, fewer than ten, so the
            // first load also fetches page 2 and reaches 12.
            pages = Pages(Entries(6, 0), Entries(6, 6), Entries(2, 12));
            var stream = NewsStream();

            await stream.LoadCardsAsync();
            Assert.Equal(12, stream.CardCount);
            Assert.True(stream.CanPageMoreCards());

            // The first call fetches page 3 (12 + 2 = 14) and, because that page has no next page,
            // appends the contributing card for 15; the second call requests nothing.
            await stream.LoadCardsOfNextPageAsync();
            await stream.LoadCardsOfNextPageAsync();
            Assert.False(stream.CanPageMoreCards());
            Assert.Equal(new[] { 1, 2, 3 }, requestedPages);
            Assert.Equal(15, stream.CardCount);
            Assert.Equal("https://contribute.example/_posts?title=Azure news", Card(stream.Cards.Last()).Content.Url.OriginalString);
        }

        [Fact]
        public async Task DateWindowSkipsNewerEntriesAndStopsPagingAtTheFirstOlderOne()
        {
            // Entry n is n hours old, so the window from 8.5 to 2.5 hours ago keeps entries 3 to
            // 8, and entry 9, the first older one, ends paging before page 2 is requested.
            pages = Pages(Entries(12, 0), Entries(3, 12));
            var stream = NewsStream();
            stream.ToDateTime = Now.AddHours(-2.5);
            stream.FromDateTime = Now.AddHours(-8.5);

            await stream.LoadCardsAsync();

            Assert.Equal(new[] { "News 3", "News 4", "News 5", "News 6", "News 7", "News 8", "https://contribute.example/_posts?title=Azure news" }, Titles(stream));
            Assert.False(stream.CanPageMoreCards());
            Assert.Equal(new[] { 1 }, requestedPages);
        }

        [Fact]
        public async Task MyNewsKeepsEntriesWithoutTopicsOrOnlyTheAppTopicOrAFollowedNewsTopicAndATopicTabKeepsAll()
        {
            // Topics cycle per entry: News 0 has none, 1 only the app topic, 2 a topic followed
            // with the news service, 3 AKS, which is followed only for people, 4 the app topic
            // plus AKS, and 5 an unknown topic.
            pages = Pages(Entries(6, 0, new string[0], new[] { "Azure" }, new[] { "Azure Functions" }, new[] { "AKS" }, new[] { "Azure", "AKS" }, new[] { "Fake" }));
            favorites.Add(new FavoriteTopic { Name = "Azure Functions", Services = new List<TopicService> { new TopicService { Name = "news" } } });
            favorites.Add(new FavoriteTopic { Name = "AKS", Services = new List<TopicService> { new TopicService { Name = "people" } } });

            var myNews = NewsStream();
            await myNews.LoadCardsAsync();
            // News 3 and 4 are dropped because AKS is followed without the news service, and News
            // 5 because its topic is not followed.
            Assert.Equal(new[] { "News 0", "News 1", "News 2", "https://contribute.example/_posts?title=Azure news" }, Titles(myNews));

            var topicNews = NewsStream();
            // With a query path set, the stream is a topic tab, so all six entries and the
            // contributing card stay.
            topicNews.QueryPath = "azure-functions";
            await topicNews.LoadCardsAsync();
            Assert.Equal(7, topicNews.CardCount);
        }

        [Fact]
        public async Task SearchKeepsEntriesHoldingEveryWordInTitleExcerptOrTopicsAndBlankTextAsksForNothing()
        {
            pages = Pages(Entries(3, 0, new[] { "Azure Functions" }), Entries(3, 3, new[] { "AKS" }));
            pages[2].Value[1].Excerpt = "Patching Functions hosts";
            var search = new SearchNewsCardStream(Configuration(), Fake<IStrings>((name, args) => name), Topics(), Fake<IAnalyticsManager>((name, args) => null), Executor())
            {
                SearchText = " "
            };
            await search.LoadCardsAsync();
            Assert.Empty(requestedPages);
            Assert.Equal(0, search.CardCount);

            search.SearchText = "aks FUNCTIONS";
            // Matching ignores case, and each word may match a different field: News 4 has aks in
            // its topics and Functions in its excerpt, while News 0 to 2 lack aks and News 3 and 5
            // lack Functions.
            await search.LoadCardsAsync();
            Assert.Equal(new[] { "News 4", "https://contribute.example/_posts?title=Azure news" }, Titles(search));
        }

        private NewsCardStream NewsStream() => new NewsCardStream(Configuration(), Fake<IStrings>((name, args) => name), Topics(), Fake<IAnalyticsManager>((name, args) => null), Executor(),
            Fake<IFavoritesManager>((name, args) => name == nameof(IFavoritesManager.GetFavoriteTopics) ? favorites : null));

        /// <summary>
        /// Each call builds a new NewsEntries around a new list, so a stream that adds to or
        /// removes from the list it gets leaves the stored page unchanged; the page number comes
        /// from the query and is recorded first.
        /// </summary>
        private IQueryExecutor<NewsQuery, NewsEntries> Executor() => Fake<IQueryExecutor<NewsQuery, NewsEntries>>((name, args) =>
        {
            var page = ((NewsQuery)args[0]).Page;
            requestedPages.Add(page);
            var entries = pages[page];
            return Task.FromResult(new NewsEntries { Title = entries.Title, Path = entries.Path, Page = page, NextPage = entries.NextPage, Value = entries.Value.ToList() });
        });

        /// <summary>
        /// get_Market is the getter of the Market property, so Market reads en-US and every other
        /// member falls back to the proxy's defaults.
        /// </summary>
        private static IConfigurationManager Configuration() => Fake<IConfigurationManager>((name, args) => name == "get_Market" ? "en-US" : null);

        /// <summary>
        /// The app topic, named Azure, is what lets News 1 pass the My News filter.
        /// </summary>
        private static ITopicsManager Topics() => Fake<ITopicsManager>((name, args) => name == nameof(ITopicsManager.GetAppTopicAsync) ? Task.FromResult(new Topic { Name = "Azure" }) : null);

        /// <summary>Pages 1..n of the entries, each but the last pointing at the next.</summary>
        private static Dictionary<int, NewsEntries> Pages(params List<NewsEntry>[] entries) => entries.Select((value, index) => new NewsEntries
        {
            Title = "Azure news", Path = "_posts", Page = index + 1, Value = value, NextPage = index + 1 < entries.Length ? index + 2 : (int?)null
        }).ToDictionary(page => page.Page);

        /// <summary>Entries "News first".. an hour apart, newest first, with the given topics in turn.</summary>
        private static List<NewsEntry> Entries(int count, int first, params string[][] topics) => Enumerable.Range(first, count).Select(index => new NewsEntry
        {
            Title = "News " + index,
            WebUrl = "https://news.example/" + index,
            PublishedDateTime = Now.AddHours(-index),
            Topics = topics.Length == 0 ? null : topics[(index - first) % topics.Length].ToList()
        }).ToList();

        private static ContentCardViewModel Card(IContentCardViewModel card) => (ContentCardViewModel)card;

        /// <summary>
        /// Message cards, such as the contributing card, are listed by their URL instead of a
        /// title.
        /// </summary>
        private static IEnumerable<string> Titles(LinearCardStream stream) =>
            stream.Cards.Select(card => Card(card).CardType == ContentCardType.Message ? Card(card).Content.Url.OriginalString : Card(card).Content.Title);

        private static T Fake<T>(Func<string, object[], object> answer) where T : class
        {
            var fake = DispatchProxy.Create<T, FakeProxy>();
            ((FakeProxy)(object)fake).Answer = answer;
            return fake;
        }

        public class FakeProxy : DispatchProxy
        {
            public Func<string, object[], object> Answer { get; set; }

            protected override object Invoke(MethodInfo method, object[] args)
            {
                var type = method.ReturnType;
                // When the lambda returns null, a Task becomes a completed task, a Task<T> becomes
                // Task.FromResult invoked through reflection with null, any other non-void value
                // type becomes its default instance, and anything else becomes null.
                return Answer(method.Name, args)
                    ?? (type == typeof(Task) ? Task.CompletedTask
                        : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>) ? typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(type.GenericTypeArguments).Invoke(null, new object[] { null })
                        : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null);
            }
        }
    }
}
