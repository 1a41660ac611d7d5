/*
 * Exercises the welcome, topic, favourite and settings rules directly on the shared classes,
 * without a device. Tests that touch storage first switch to a fresh app-data folder. The topics
 * tests build a configuration, a favourites manager and a topics manager that is registered in the
 * locator, and they create new favourites managers to act as a restart. The settings test parses
 * app links into a global data store, which the chrome and settings view models read in Init.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Shared.Android.Infrastructure.Analytics;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.DataStore;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Favorites;
using Shared.Core.Infrastructure.Features;
using Shared.Core.Infrastructure.Launch;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.Queries;
using Shared.Core.Infrastructure.Services;
using Shared.Core.Infrastructure.Settings;
using Shared.Core.Infrastructure.Topics;
using Shared.Core.Infrastructure.Welcome;
using Shared.Core.Models;
using Shared.Core.ViewModels;
using Shared.Core.ViewModels.Settings;
using Xunit;

namespace Azure.Tests
{
    /// <summary>The rules the welcome flow, the topics and the settings rest on.</summary>
    public class WelcomeTopicsSettingsRuleTests
    {
        private sealed class Strings : IStrings
        {
            public string GetString(string name) => name;
        }

        /// <summary>
        /// Every query yields topics a, b and c, each with the news and people services.
        /// </summary>
        private sealed class TopicsExecutor : IQueryExecutor<TopicsQuery, Topics>
        {
            public Task<Topics> ExecuteAsync(TopicsQuery query, CancellationToken cancellationToken = default) =>
                Task.FromResult(new Topics { Value = new[] { "a", "b", "c" }.Select(Topic).ToList() });
        }

        private static Topic Topic(string id) => new Topic
        {
            Id = id,
            Name = "Topic " + id,
            Parent = "azure",
            Services = new List<TopicService> { new TopicService { Name = "news" }, new TopicService { Name = "people" } }
        };

        /// <summary>
        /// Each call makes a new manager; the restart test shows that a new manager reads back what
        /// an earlier one stored.
        /// </summary>
        private static FavoritesManager Favorites() => new FavoritesManager(null, null, null, new AndroidAnalyticsManager(null, null));

        private static async Task<(TopicsManager, FavoritesManager)> TopicsAndFavoritesAsync()
        {
            // The fresh folder and locator come first, and the configuration is initialized before
            // the managers are built on it.
            AppDataFolder.UseFresh();
            Locator.Instance = new Locator();
            var configuration = new PrebuiltDictionaryConfigurationManager(new Marketization(new CrossSettingsContainer()));
            await configuration.InitializeAsync();
            var favorites = Favorites();
            var topics = new TopicsManager(configuration, new TopicsExecutor(), favorites);
            // The manager is registered as the ITopicsManager singleton and then given the order
            // a, b, c that the favourites tests start from.
            Locator.Instance.RegisterSingleton<ITopicsManager>(topics);
            await topics.SetTopicsOrderAsync(new[] { "a", "b", "c" });
            return (topics, favorites);
        }

        /// <summary>
        /// Surrounding spaces are accepted, while a domain without a dot, a space inside, an empty
        /// part before the at sign and a doubled at sign are each refused.
        /// </summary>
        [Theory]
        [InlineData("me@example.com", true)]
        [InlineData(" first.last@mail.example.org ", true)]
        [InlineData("me@example", false)]
        [InlineData("me example@example.com", false)]
        [InlineData("@example.com", false)]
        [InlineData("me@@example.com", false)]
        public void NewsletterEmailNeedsOneAtAndADottedDomainWithoutSpaces(string email, bool valid)
        {
            Assert.Equal(valid, email.IsValidEmail());
        }

        [Fact]
        public async Task WelcomeShowsWithItsFeatureUntilItsLastStepIsDone()
        {
            AppDataFolder.UseFresh();
            var configuration = new PrebuiltDictionaryConfigurationManager(new Marketization(new CrossSettingsContainer()));
            await configuration.InitializeAsync();
            var features = new FeatureService(configuration, Logger.Instance);
            var welcome = new WelcomeService(features, new CrossSettingsContainer(), "1.0");
            // With a fresh folder and the feature on, the welcome shows.
            Assert.True(await welcome.ShouldShow());

            features.SetFeatureAvailability(WelcomeService.WelcomeExperienceFeatureId, false);
            Assert.False(await welcome.ShouldShow());

            // Resetting the override turns the feature back on, so only MarkAsShown can explain
            // the false that follows; a new service with a new settings container shows that the
            // mark is stored and not held in the instance.
            features.ResetOverriddenFeatureAvailability();
            welcome.MarkAsShown();
            Assert.False(await new WelcomeService(features, new CrossSettingsContainer(), "1.0").ShouldShow());
        }

        [Fact]
        public async Task FollowedTopicsAndTheirServicesOutliveARestart()
        {
            var (_, favorites) = await TopicsAndFavoritesAsync();
            // Added as b and then a, yet read back as a, b: favourites follow the topic order, not
            // the order in which they were added.
            await favorites.AddFavoriteAsync(new FavoriteTopic(Topic("b")));
            await favorites.AddFavoriteAsync(new FavoriteTopic(Topic("a")));

            var restarted = Favorites();
            Assert.Equal(new[] { "a", "b" }, restarted.GetFavoriteTopics().Select(t => t.Id));
            Assert.Equal(new[] { "news", "people" }, restarted.GetFavoriteTopics()[0].Services.Select(s => s.Name));

            // Removing a favourite through the restarted manager is also seen by managers made
            // after it.
            await restarted.RemoveFavoriteAsync(new FavoriteTopic(Topic("a")));
            Assert.False(Favorites().IsFavorite("a", FavoriteType.Topic));
            Assert.True(Favorites().IsFavorite("b", FavoriteType.Topic));
        }

        [Fact]
        public async Task ReorderingATopicMovesItAndItsFavouriteAndNewFavouritesKeepTheTopicOrder()
        {
            var (topics, favorites) = await TopicsAndFavoritesAsync();
            await favorites.AddFavoriteAsync(new FavoriteTopic(Topic("c")));
            await favorites.AddFavoriteAsync(new FavoriteTopic(Topic("a")));

            // Reordering c moves it to the front, giving c, a, b, and the favourites c, a follow
            // the new order without being touched.
            await topics.ReorderTopicsAsync("c");
            Assert.Equal(new[] { "c", "a", "b" }, (await topics.GetOrderedTopicsAsync()).Select(t => t.Id));
            Assert.Equal(new[] { "c", "a" }, favorites.GetFavoriteTopics().Select(t => t.Id));

            // After this second reorder, the new favourite b lands between c and a rather than at
            // the end.
            await topics.ReorderTopicsAsync("a", "b");
            await favorites.AddFavoriteAsync(new FavoriteTopic(Topic("b")));
            Assert.Equal(new[] { "c", "b", "a" }, favorites.GetFavoriteTopics().Select(t => t.Id));
        }

        [Fact]
        public void SettingsLinkSelectsTheTopicsTabAndScrollsToItsSection()
        {
            AppDataFolder.UseFresh();
            var strings = new Strings();
            var dataStore = new GlobalDataStore();
            // Parses the link into its parts and registers them as the navigation parameter that
            // the view models read in Init.
            ProtocolParts Link(string uri)
            {
                AppUrlHandler.CanHandleUrlAsProtocol(uri, out var parts);
                dataStore.RegisterNavigationParameter(new ProtocolNavigationParameters(parts));
                return parts;
            }

            ChromeViewModel Chrome()
            {
                var chrome = new ChromeViewModel(strings, null, null, null, new ServicesManager(strings), Favorites());
                chrome.SetupTabs();
                chrome.Init(dataStore);
                return chrome;
            }

            var settings = new SettingsViewModel(strings, null, null, null, null, null);
            var link = Link("chrome://settings?Section=Settings");
            var selected = Chrome();
            // settings.Init runs after Chrome() has read the same parameter and still finds the
            // section, so the chrome's Init leaves the parameter registered.
            settings.Init(dataStore);
            // The settings link selects the last tab.
            Assert.Equal(selected.TabItems.Count - 1, selected.SelectedTabIndex);
            Assert.Same(link, selected.LastNavigationParams.Protocol);
            Assert.Equal("Settings", settings.InitialScroll);

            // Without a Section query, the settings page has no initial scroll.
            Link("chrome://settings");
            settings.Init(dataStore);
            Assert.Null(settings.InitialScroll);

            Link("chrome://topics?Section=Settings");
            // A topics link selects no tab, which leaves the index at -1, even when it carries a
            // Section.
            Assert.Equal(-1, Chrome().SelectedTabIndex);
        }
    }
}
