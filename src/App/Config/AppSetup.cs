/*
 * Sets up the app at startup through static methods that a startup routine calls. One method maps
 * view models to the Android fragments or activities that show them. Two others register cached
 * query executors and view-model, card and card-stream factories with a service locator. The last
 * creates notification channels. The factory lambdas resolve their dependencies only when invoked,
 * so registration order within and across these methods does not matter. What matters is that
 * every type a lambda resolves is registered before the first Resolve of the type that depends on
 * it.
 */
using Android.App;
using Android.Content;
using Plugins.Learning.Infrastructure.Layout;
using Plugins.Learning.Infrastructure.Queries;
using Plugins.Learning.Models;
using Plugins.Learning.ViewModels;
using Plugins.Learning.Views.Android;
using Plugins.News.Infrastructure.Layout;
using Plugins.News.Infrastructure.Queries;
using Plugins.News.Models;
using Plugins.News.ViewModels;
using Plugins.News.Views.Android;
using Plugins.Newsletters.Infrastructure.Layout;
using Plugins.Newsletters.Infrastructure.Queries;
using Plugins.Newsletters.ViewModels;
using Plugins.Newsletters.Views.Android;
using Plugins.People.Infrastructure.Layout;
using Plugins.People.Infrastructure.Queries;
using Plugins.People.Models;
using Plugins.People.ViewModels;
using Plugins.People.Views.Android;
using Shared.Android.Views;
using Shared.Android.Views.Welcome;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Analytics;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Favorites;
using Shared.Core.Infrastructure.Features;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.Networking;
using Shared.Core.Infrastructure.Newsletter;
using Shared.Core.Infrastructure.Queries;
using Shared.Core.Infrastructure.Services;
using Shared.Core.Infrastructure.Sponsorships;
using Shared.Core.Infrastructure.Themes;
using Shared.Core.Infrastructure.Topics;
using Shared.Core.Infrastructure.URLs;
using Shared.Core.Infrastructure.Welcome;
using Shared.Core.Models;
using Shared.Core.ViewModels;
using Shared.Core.ViewModels.Content;
using Shared.Core.ViewModels.Services;
using Shared.Core.ViewModels.Settings;
using Shared.Core.ViewModels.Topics;
using Shared.Android.Infrastructure.Notification;

namespace App
{
    /// <summary>
    /// Performs any app-specific initialization needed to enable the app and its configurations.
    /// </summary>
    internal class AppSetup
    {
        #region Constants
        /// <summary>
        /// Compile-time constants, so any code that references them gets the literal values built
        /// into it; changing them means rebuilding those callers too.
        /// </summary>
        public const string WebHost = "web-portal.example";
        public const string WebPathPrefix = "/azure/";
        public const string AppHost = "azure";
        #endregion
        #region Methods

        /// <summary>
        /// Pairs each view model type with the Android type that displays it. The six hub view
        /// models map to fragments, which are hosted inside another screen. The other five map to
        /// activities, which are shown as screens of their own. A view model with no entry here has
        /// no view to navigate to.
        /// </summary>
        public static void RegisterNavigationDefinitions(NavigationRegistry registry)
        { 
            registry.RegisterNavigation<ExploreHubViewModel, ExploreHubFragment>();
            registry.RegisterNavigation<MyHubViewModel, MyHubFragment>();
            registry.RegisterNavigation<NewsHubViewModel, NewsHubFragment>();
            registry.RegisterNavigation<PeopleHubViewModel, PeopleHubFragment>();
            registry.RegisterNavigation<LearningHubViewModel, LearningHubFragment>();
            registry.RegisterNavigation<NewslettersHubViewModel, NewslettersHubFragment>();
            registry.RegisterNavigation<WebContentViewModel, WebContentActivity>();
            registry.RegisterNavigation<PeopleCollectionViewModel, PeopleCollectionActivity>();
            registry.RegisterNavigation<LearningPathViewModel, LearningPathActivity>();
            registry.RegisterNavigation<NewsletterSubscriptionWelcomeViewModel, NewsletterSubscriptionWelcomeActivity>();
            registry.RegisterNavigation<TopicsWelcomeViewModel, TopicsWelcomeActivity>();
        }

        /// <summary>
        /// Registers one CachedQueryExecutor per query and result type pair, each created lazily as
        /// a singleton. Every card stream that resolves the same closed IQueryExecutor type
        /// therefore shares one executor and whatever it caches.
        /// </summary>
        public static void RegisterQueryExecutors(ILocator locator)
        {
            locator.RegisterLazySingleton<IQueryExecutor<TopicsQuery, Topics>>(() => new CachedQueryExecutor<TopicsQuery, Topics>());
            locator.RegisterLazySingleton<IQueryExecutor<SponsorshipsQuery, Sponsorships>>(() => new CachedQueryExecutor<SponsorshipsQuery, Sponsorships>());
            locator.RegisterLazySingleton<IQueryExecutor<NewsQuery, NewsEntries>>(() => new CachedQueryExecutor<NewsQuery, NewsEntries>());
            locator.RegisterLazySingleton<IQueryExecutor<FakeNewsQuery, NewsEntries>>(() => new CachedQueryExecutor<FakeNewsQuery, NewsEntries>());
            locator.RegisterLazySingleton<IQueryExecutor<PeopleQuery, PeopleResponses>>(() => new CachedQueryExecutor<PeopleQuery, PeopleResponses>());
            // UrlQuery is registered twice, with PeopleResponses here and LearningResources below.
            // These are distinct closed generic interface types, so both registrations coexist,
            // and a stream gets whichever matches the result type it asks for.
            locator.RegisterLazySingleton<IQueryExecutor<UrlQuery, PeopleResponses>>(() => new CachedQueryExecutor<UrlQuery, PeopleResponses>());
            locator.RegisterLazySingleton<IQueryExecutor<LearningQuery, LearningResources>>(() => new CachedQueryExecutor<LearningQuery, LearningResources>());
            locator.RegisterLazySingleton<IQueryExecutor<UrlQuery, LearningResources>>(() => new CachedQueryExecutor<UrlQuery, LearningResources>());
            locator.RegisterLazySingleton<IQueryExecutor<NewslettersQuery, Plugins.Newsletters.Models.Newsletters>>(() => new CachedQueryExecutor<NewslettersQuery, Plugins.Newsletters.Models.Newsletters>());
        }

        /// <summary>
        /// The chrome and the hub view models use RegisterLazySingleton, so each is created once on
        /// first resolve and then shared. Pages, cards and streams use Register instead of the
        /// singleton form. Hubs resolve their card view model inside their own factory, so the card
        /// view model's registration below must exist before a hub is first resolved.
        /// </summary>
        public static void RegisterViewModelFactories(ILocator locator)
        {
            // The shell, its hubs and their pages
            locator.RegisterLazySingleton(() => new ChromeViewModel(locator.Resolve<IStrings>(), locator.Resolve<INavigator>(), locator.Resolve<IThemeSettings>(), locator.Resolve<IFeatureService>(), locator.Resolve<IServicesManager>(), locator.Resolve<IFavoritesManager>()));
            locator.RegisterLazySingleton(() => new ExploreHubViewModel(locator.Resolve<IStrings>(), locator.Resolve<IConfigurationManager>()));
            locator.RegisterLazySingleton(() => new MyHubViewModel(locator.Resolve<IStrings>(), locator.Resolve<IConfigurationManager>()));
            locator.RegisterLazySingleton(() => new NewsHubViewModel(locator.Resolve<IStrings>(), locator.Resolve<IConfigurationManager>(), locator.Resolve<INetworkManager>(), locator.Resolve<IFavoritesManager>(), locator.Resolve<NewsCardsViewModel>()));
            locator.RegisterLazySingleton(() => new PeopleHubViewModel(locator.Resolve<IStrings>(), locator.Resolve<IConfigurationManager>(), locator.Resolve<INetworkManager>(), locator.Resolve<IFavoritesManager>(), locator.Resolve<PeopleCardsViewModel>()));
            locator.RegisterLazySingleton(() => new LearningHubViewModel(locator.Resolve<IStrings>(), locator.Resolve<IConfigurationManager>(), locator.Resolve<INetworkManager>(), locator.Resolve<IFavoritesManager>(), locator.Resolve<LearningCardsViewModel>()));
            locator.RegisterLazySingleton(() => new NewslettersHubViewModel(locator.Resolve<IStrings>(), locator.Resolve<IConfigurationManager>(), locator.Resolve<INetworkManager>(), locator.Resolve<NewslettersViewModel>()));
            locator.Register(() => new ServiceCardsViewModel(locator.Resolve<IStrings>(), locator.Resolve<IConfigurationManager>(), locator.Resolve<IServicesManager>()));
            locator.Register(() => new ServiceCardViewModel(locator.Resolve<INavigator>()));
            locator.Register(() => new TopicCardsViewModel(locator.Resolve<IStrings>(), locator.Resolve<IConfigurationManager>(), locator.Resolve<IFavoritesManager>(), locator.Resolve<ITopicsManager>()));
            locator.Register(() => new TopicCardViewModel(locator.Resolve<INavigator>(), locator.Resolve<IFavoritesManager>()));
            locator.Register(() => new TopicPromoCardViewModel(locator.Resolve<INavigator>(), locator.Resolve<IFavoritesManager>()));
            locator.Register(() => new TopicDetailViewModel(locator.Resolve<ITopicsManager>()));
            locator.Register(() => new SettingsViewModel(locator.Resolve<IStrings>(), locator.Resolve<INavigator>(), locator.Resolve<IMarketization>(), locator.Resolve<IMarketChangeService>(), locator.Resolve<IConfigurationManager>(), locator.Resolve<IThemeSettings>()));
            locator.Register(() => new WebContentViewModel(locator.Resolve<IUserAgentInfo>(), locator.Resolve<IMarketization>()));
            // Both welcome view models resolve WelcomeFlowBuilder from the same locator when they
            // are created, so that type must be registered before either is resolved.
            locator.Register(() => new NewsletterSubscriptionWelcomeViewModel(locator.Resolve<WelcomeFlowBuilder>(), locator.Resolve<IStrings>()));
            locator.Register(() => new TopicsWelcomeViewModel(locator.Resolve<WelcomeFlowBuilder>(), locator.Resolve<IStrings>()));

            // The card pages
            locator.Register(() => new NewsCardsViewModel(locator.Resolve<IStrings>(), locator.Resolve<IFeatureService>(), locator.Resolve<ISponsorshipsManager>(), locator.Resolve<ICardLayoutStyleManager>(), locator.Resolve<CardLayoutFactoryManager>()));
            // The search, fake and URL variants take the same four dependencies as the main news
            // cards but no ISponsorshipsManager.
            locator.Register(() => new SearchNewsCardsViewModel(locator.Resolve<IStrings>(), locator.Resolve<IFeatureService>(), locator.Resolve<ICardLayoutStyleManager>(), locator.Resolve<CardLayoutFactoryManager>()));
            locator.Register(() => new FakeNewsCardsViewModel(locator.Resolve<IStrings>(), locator.Resolve<IFeatureService>(), locator.Resolve<ICardLayoutStyleManager>(), locator.Resolve<CardLayoutFactoryManager>()));
            locator.Register(() => new PeopleCardsViewModel(locator.Resolve<IStrings>(), locator.Resolve<IFeatureService>(), locator.Resolve<ICardLayoutStyleManager>(), locator.Resolve<CardLayoutFactoryManager>()));
            locator.Register(() => new SearchPeopleCardsViewModel(locator.Resolve<IStrings>(), locator.Resolve<IFeatureService>(), locator.Resolve<ICardLayoutStyleManager>(), locator.Resolve<CardLayoutFactoryManager>()));
            locator.Register(() => new UrlPeopleCardsViewModel(locator.Resolve<IStrings>(), locator.Resolve<IFeatureService>(), locator.Resolve<ICardLayoutStyleManager>(), locator.Resolve<CardLayoutFactoryManager>()));
            // Collection and path view models take no constructor arguments, so their factories
            // never touch the locator.
            locator.Register(() => new PeopleCollectionViewModel());
            locator.Register(() => new LearningCardsViewModel(locator.Resolve<IStrings>(), locator.Resolve<IFeatureService>(), locator.Resolve<ICardLayoutStyleManager>(), locator.Resolve<CardLayoutFactoryManager>()));
            locator.Register(() => new SearchLearningCardsViewModel(locator.Resolve<IStrings>(), locator.Resolve<IFeatureService>(), locator.Resolve<ICardLayoutStyleManager>(), locator.Resolve<CardLayoutFactoryManager>()));
            locator.Register(() => new UrlLearningCardsViewModel(locator.Resolve<IStrings>(), locator.Resolve<IFeatureService>(), locator.Resolve<ICardLayoutStyleManager>(), locator.Resolve<CardLayoutFactoryManager>()));
            locator.Register(() => new LearningPathViewModel());
            locator.Register(() => new NewslettersViewModel(locator.Resolve<IStrings>(), locator.Resolve<IFeatureService>(), locator.Resolve<INewsletterSubscriptionService>(), locator.Resolve<ICardLayoutStyleManager>(), locator.Resolve<CardLayoutFactoryManager>()));

            // The card streams the pages look up
            locator.Register<IPlaceholderCardStream>(() => new PlaceholderCardStream());
            // Each card stream is registered under its interface, so code resolving
            // ISponsoredContentCardStream gets this concrete type. The sponsorship stream shares
            // ISponsorshipsManager with NewsCardsViewModel.
            locator.Register<ISponsoredContentCardStream>(() => new SponsoredContentCardStream(locator.Resolve<ISponsorshipsManager>()));
            locator.Register<ITopicPromoCardStream>(() => new TopicPromoCardStream(locator.Resolve<IConfigurationManager>(), locator.Resolve<IFavoritesManager>(), locator.Resolve<ITopicsManager>()));
            // NewsCardStream and SearchNewsCardStream resolve the same IQueryExecutor<NewsQuery,
            // NewsEntries> singleton, so a news query made by one can be served from the other's
            // cached result. Only the main stream also takes IFavoritesManager.
            locator.Register<INewsCardStream>(() => new NewsCardStream(locator.Resolve<IConfigurationManager>(), locator.Resolve<IStrings>(), locator.Resolve<ITopicsManager>(), locator.Resolve<IAnalyticsManager>(), locator.Resolve<IQueryExecutor<NewsQuery, NewsEntries>>(), locator.Resolve<IFavoritesManager>()));
            locator.Register<ISearchNewsCardStream>(() => new SearchNewsCardStream(locator.Resolve<IConfigurationManager>(), locator.Resolve<IStrings>(), locator.Resolve<ITopicsManager>(), locator.Resolve<IAnalyticsManager>(), locator.Resolve<IQueryExecutor<NewsQuery, NewsEntries>>()));
            locator.Register<IFakeNewsCardStream>(() => new FakeNewsCardStream(locator.Resolve<IConfigurationManager>(), locator.Resolve<IStrings>(), locator.Resolve<ITopicsManager>(), locator.Resolve<IAnalyticsManager>(), locator.Resolve<IQueryExecutor<FakeNewsQuery, NewsEntries>>()));
            // Argument order differs between streams: here the query executor comes fourth, while
            // the search variant passes it last. Match each constructor's own signature when
            // editing.
            locator.Register<IPeopleCardStream>(() => new PeopleCardStream(locator.Resolve<IConfigurationManager>(), locator.Resolve<IStrings>(), locator.Resolve<IUrls>(), locator.Resolve<IQueryExecutor<PeopleQuery, PeopleResponses>>(), locator.Resolve<ITopicsManager>(), locator.Resolve<IFavoritesManager>(), locator.Resolve<IAnalyticsManager>()));
            locator.Register<ISearchPeopleCardStream>(() => new SearchPeopleCardStream(locator.Resolve<IConfigurationManager>(), locator.Resolve<IStrings>(), locator.Resolve<IUrls>(), locator.Resolve<ITopicsManager>(), locator.Resolve<IAnalyticsManager>(), locator.Resolve<IQueryExecutor<PeopleQuery, PeopleResponses>>()));
            // URL-driven people cards use the UrlQuery executor registered for PeopleResponses,
            // not the PeopleQuery one used by the two lines above.
            locator.Register<IUrlPeopleCardStream>(() => new UrlPeopleCardStream(locator.Resolve<IConfigurationManager>(), locator.Resolve<IStrings>(), locator.Resolve<IUrls>(), locator.Resolve<IQueryExecutor<UrlQuery, PeopleResponses>>(), locator.Resolve<ITopicsManager>(), locator.Resolve<IAnalyticsManager>()));
            locator.Register<ILearningCardStream>(() => new LearningCardStream(locator.Resolve<IConfigurationManager>(), locator.Resolve<IStrings>(), locator.Resolve<IUrls>(), locator.Resolve<IQueryExecutor<LearningQuery, LearningResources>>(), locator.Resolve<ITopicsManager>(), locator.Resolve<IFavoritesManager>(), locator.Resolve<IAnalyticsManager>()));
            locator.Register<ISearchLearningCardStream>(() => new SearchLearningCardStream(locator.Resolve<IConfigurationManager>(), locator.Resolve<IStrings>(), locator.Resolve<IUrls>(), locator.Resolve<ITopicsManager>(), locator.Resolve<IAnalyticsManager>(), locator.Resolve<IQueryExecutor<LearningQuery, LearningResources>>()));
            // Mirrors the people streams for learning. The main and search streams share the
            // LearningQuery executor, and the URL stream uses the UrlQuery executor registered for
            // LearningResources.
            locator.Register<IUrlLearningCardStream>(() => new UrlLearningCardStream(locator.Resolve<IConfigurationManager>(), locator.Resolve<IStrings>(), locator.Resolve<IUrls>(), locator.Resolve<IQueryExecutor<UrlQuery, LearningResources>>(), locator.Resolve<ITopicsManager>(), locator.Resolve<IAnalyticsManager>()));
            locator.Register<INewsletterCardStream>(() => new NewsletterCardStream(locator.Resolve<IConfigurationManager>(), locator.Resolve<IStrings>(), locator.Resolve<IUrls>(), locator.Resolve<IAnalyticsManager>(), locator.Resolve<IQueryExecutor<NewslettersQuery, Plugins.Newsletters.Models.Newsletters>>()));
        }

        /// <summary>
        /// Gets Android's NotificationManager from the context, then sets up one channel for each
        /// of the three names. Any return value is discarded, so each call is made only for its
        /// effect of setting up the channel.
        /// </summary>
        public static void RegisterPushNotifications(Context context)
        {
            // Setup Push Notifications
            var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            NotificationRegistrationService.GetOrCreateChannelId(context, notificationManager, "news");
            NotificationRegistrationService.GetOrCreateChannelId(context, notificationManager, "events");
            NotificationRegistrationService.GetOrCreateChannelId(context, notificationManager, "newsletters");
        }
        #endregion
    }
}
