/*
 * Builds the app's service registry on the shared Locator in steps that the application, the first
 * activity and the background updater call in turn. Most services are registered as factories, so
 * an object is built when first resolved. Any type a factory resolves only has to be registered by
 * that moment, not before the factory itself. Some steps resolve services from earlier steps
 * directly: InitializeCorePlatformServicesAsync needs the card layout factory manager, and
 * InitializeSignInStartAsync needs the market services from InitializeLocator. State records how
 * far setup has come. GetInstance keeps one AndroidSetup for the process.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Renderscripts;
using AndroidX.RecyclerView.Widget;
using App;
using PCLStorage;
using Shared.Android.Controls;
using Shared.Android.Infrastructure.AppCenter;
using Shared.Android.Infrastructure.Analytics;
using Shared.Android.Infrastructure.AppInfo;
using Shared.Android.Infrastructure.Caching;
using Shared.Android.Infrastructure.FileSystem;
using Shared.Android.Infrastructure.Helpers;
using Shared.Android.Infrastructure.Localization;
using Shared.Android.Infrastructure.Logging.Listeners;
using Shared.Android.Infrastructure.Memory;
using Shared.Android.Infrastructure.Navigation;
using Shared.Android.Infrastructure.Navigation.Dispatchers;
using Shared.Android.Infrastructure.Networking;
using Shared.Android.Infrastructure.Screen;
using Shared.Android.Infrastructure.Utilities;
using Shared.Android.Infrastructure.Welcome;
using Shared.Android.Views;
using Shared.Android.Views.Content;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Analytics;
using Shared.Core.Infrastructure.AppInfo;
using Shared.Core.Infrastructure.Caching;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.DataStore;
using Shared.Core.Infrastructure.Downloaders;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Favorites;
using Shared.Core.Infrastructure.Features;
using Shared.Core.Infrastructure.FileSystem;
using Shared.Core.Infrastructure.Hash;
using Shared.Core.Infrastructure.Launch;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Logging.Listeners;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.Networking;
using Shared.Core.Infrastructure.Newsletter;
using Shared.Core.Infrastructure.Queries;
using Shared.Core.Infrastructure.Screen;
using Shared.Core.Infrastructure.Services;
using Shared.Core.Infrastructure.Settings;
using Shared.Core.Infrastructure.Sponsorships;
using Shared.Core.Infrastructure.Sqlite;
using Shared.Core.Infrastructure.Themes;
using Shared.Core.Infrastructure.Topics;
using Shared.Core.Infrastructure.URLs;
using Shared.Core.Infrastructure.Welcome;

namespace Shared.Android
{
    /// <summary>
    /// The composition root: registers the app's services and view models and initializes them, in the steps
    /// the application, the activities and the background updater call.
    /// </summary>
    public sealed class AndroidSetup
    {
        /// <summary>
        /// InitializeLocator sets NotInitialized, InitializeCritical sets Critical,
        /// InitializeCorePlatformServicesAsync sets PreloadViewModels and InitializeOnceAsync sets
        /// Finished. Nothing in this class sets None.
        /// </summary>
        public enum SetupStates
        {
            None,
            NotInitialized,
            Critical,
            PreloadViewModels,
            Finished
        }

        /// <summary>
        /// Passed to AndroidUserAgentInfo as the product part of the user agent.
        /// </summary>
        private const string ProductName = "Azure";

        /// <summary>
        /// Created by the first GetInstance call and then reused.
        /// </summary>
        private static AndroidSetup instance;

        private readonly Application application;

        private AndroidSetup(Application application)
        {
            this.application = application;
        }

        public SetupStates State { get; private set; } = SetupStates.NotInitialized;

        /// <summary>
        /// Only the first caller's context is used; later calls return the same instance whatever
        /// context they pass. Taking ApplicationContext keeps the shared instance from holding an
        /// activity.
        /// </summary>
        public static AndroidSetup GetInstance(Context context)
        {
            return instance ??= new AndroidSetup((Application)context.ApplicationContext);
        }

        /// <summary>
        /// Registers the services every later step needs: settings, market, configuration, strings, downloads and cache.
        /// </summary>
        public void InitializeLocator()
        {
            var locator = Locator.Instance;

            // Registered as an existing instance, not a factory, so the logger is ready before any
            // lazy service asks for it.
            locator.RegisterSingleton<ILogger>(Logger.Instance);
            // None of these lambdas runs here; each runs when its type is first resolved, after
            // the services it resolves have been registered.
            locator.RegisterLazySingleton<IDataStore>(() => new GlobalDataStore());
            locator.RegisterLazySingleton<ISettingsContainer>(() => new CrossSettingsContainer());
            // The table pairs time zones with regions for the en language and is handed to
            // AndroidMarketization as a locale override behaviour.
            locator.RegisterLazySingleton<IMarketization>(() => new AndroidMarketization(locator.Resolve<ISettingsContainer>(), new ILocaleOverrideBehaviour[]
            {
                new TimeZoneLocaleOverrideBehaviour("en", new Dictionary<string, string>
                {
                    [TimeZoneConstants.AsiaCalcutta] = RegionConstants.India,
                    [TimeZoneConstants.AsiaKolkata] = RegionConstants.India,
                    [TimeZoneConstants.AsiaDubai] = RegionConstants.UAE,
                    [TimeZoneConstants.AsiaKualaLumpur] = RegionConstants.Malaysia,
                    [TimeZoneConstants.AsiaKuching] = RegionConstants.Malaysia,
                    [TimeZoneConstants.AsiaSingapore] = RegionConstants.Singapore,
                    [TimeZoneConstants.EuropeDublin] = RegionConstants.Ireland
                })
            }));
            // Configuration comes from the dictionaries compiled into the app for a market, so it
            // is built from IMarketization.
            locator.RegisterLazySingleton<IConfigurationManager>(() => new PrebuiltDictionaryConfigurationManager(locator.Resolve<IMarketization>()));
            locator.RegisterLazySingleton<IFeatureService>(() => new FeatureService(locator.Resolve<IConfigurationManager>(), locator.Resolve<ILogger>()));
            locator.RegisterLazySingleton<IMarketChangeService>(() => new MarketChangeService(locator.Resolve<IConfigurationManager>(), locator.Resolve<IMarketization>(), locator.Resolve<IFeatureService>()));
            locator.RegisterLazySingleton<IStrings>(() => new AndroidStrings(locator.Resolve<IMarketization>()));
            locator.RegisterLazySingleton<IThemeSettings>(() => new ThemeSettings(locator.Resolve<IConfigurationManager>(), locator.Resolve<ISettingsContainer>()));
            locator.RegisterLazySingleton<IUrls>(() => new Urls(locator.Resolve<IConfigurationManager>(), locator.Resolve<IThemeSettings>()));

            locator.RegisterLazySingleton<IHashProvider>(() => new SHA1CryptoHashProvider());
            locator.RegisterLazySingleton<IUserAgentInfo>(() => new AndroidUserAgentInfo(ProductName));
            locator.RegisterLazySingleton<INetworkManager>(() => new CrossConnectivityNetworkManager());
            locator.RegisterLazySingleton<IHttpClientManager>(() => new AndroidHttpClientManager(locator.Resolve<IFeatureService>(), locator.Resolve<IUserAgentInfo>()));
            locator.RegisterLazySingleton<IHttpDownloader>(() => new HttpDownloader(locator.Resolve<INetworkManager>(), locator.Resolve<IHttpClientManager>()));
            locator.RegisterLazySingleton<IFolderWrapper>(() => new AndroidFolderWrapper(FileSystem.Current.LocalStorage));
            locator.RegisterLazySingleton<ISqlitePlatformStrategy>(() => new SqlitePlatformStrategy());
            // CreateLazy gives the cache manager deferred references, so building it does not
            // force configuration, SQLite, settings or storage to be built as well.
            locator.RegisterLazySingleton<ICacheManager>(() => new CommonCacheManager(
                locator.CreateLazy<IConfigurationManager>(),
                locator.CreateLazy<ISqlitePlatformStrategy>(),
                locator.CreateLazy<ISettingsContainer>(),
                locator.CreateLazy<IFolderWrapper>()));
            // ??= keeps the first cleanup object if this method runs more than once.
            LifecycleAwareCleanup.Instance ??= new LifecycleAwareCleanup();
            locator.RegisterLazySingleton<IDataSourceManager>(() => new DataSourceManager(locator.Resolve<IConfigurationManager>()));
            locator.RegisterLazySingleton<IDataDownloader>(() => new DataDownloader(locator.Resolve<IDataSourceManager>(), locator.Resolve<IConfigurationManager>(), locator.Resolve<IHttpDownloader>(), locator.Resolve<ICacheManager>()));
            locator.RegisterLazySingleton<IUrlDownloader>(() => new UrlDownloader(locator.Resolve<IConfigurationManager>(), locator.Resolve<IHttpDownloader>(), locator.Resolve<ICacheManager>(), locator.Resolve<ILogger>()));

            State = SetupStates.NotInitialized;
        }

        /// <summary>
        /// Registers the information about the app from its package.
        /// </summary>
        public void InitializeAppInfo()
        {
            // WelcomeService, registered in InitializeCritical, reads the app version from this,
            // so this step must run before WelcomeService is first resolved.
            Locator.Instance.RegisterLazySingleton<IAppInfo>(() => new AndroidAppInfo(application));
        }

        /// <summary>
        /// Adds the log listeners and starts AppCenter.
        /// </summary>
        public void InitializeLoggerAndAppCenter()
        {
            Logger.Instance.AddListener(InMemoryEncryptedLogListener.Instance);
            Logger.Instance.AddListener(new AndroidDeviceLogListener());

            // TryResolve lets logging start even if InitializeAppInfo has not run; in that case
            // AppCenter registration is skipped.
            if (Locator.Instance.TryResolve<IAppInfo>(out var appInfo))
            {
                // Not awaited; a failed registration is logged and startup goes on.
                AppCenterSetup.RegisterAsync(appInfo).LogAndContinueOnFaulted();
            }
        }

        /// <summary>
        /// Registers what needs the application's context: screen, welcome flow, favourites and topics, navigation.
        /// </summary>
        public void InitializeCritical()
        {
            var locator = Locator.Instance;

            // Set before the registrations below so that services built later can reach the
            // application context.
            BaseApplicationContext.Context = application;
            locator.RegisterLazySingleton<IScreen>(() => new AndroidScreen(application));
            locator.RegisterLazySingleton<IAutoSizeTextManager>(() => new AutoSizeTextManager());
            // One recycled view pool, shared by every card layout fragment through the helper
            // factory below.
            locator.RegisterLazySingleton(() => new RecyclerView.RecycledViewPool());
            locator.RegisterLazySingleton(() =>
            {
                var fragmentHelperFactory = new CardLayoutFragmentHelperFactory(locator.Resolve<RecyclerView.RecycledViewPool>());
                // Layouts using the StandardCardLayoutStyle key get the standard template
                // selector, a content card view holder factory and a pool wrapping the shared one.
                fragmentHelperFactory.RegisterProvider("StandardCardLayoutStyle", new CardLayoutFragmentHelperFactory.LayoutFragmentProvider(
                    info => new StandardContentCardTemplateSelector(info),
                    info => new ContentCardViewHolderFactory(),
                    (info, pool) => new StandardContentCardLayoutRecycledViewPool(pool)));
                return fragmentHelperFactory;
            });
            locator.RegisterLazySingleton<RenderScript>(() => RenderScript.Create(application));
            locator.RegisterLazySingleton<IServicesManager>(() => new ServicesManager(locator.Resolve<IStrings>()));
            locator.RegisterLazySingleton<IAnalyticsManager>(() => new AndroidAnalyticsManager(application, locator.Resolve<IServicesManager>()));
            locator.RegisterLazySingleton<IFavoritesManager>(() => new FavoritesManager(locator.Resolve<IMarketization>(), locator.Resolve<IConfigurationManager>(), locator.Resolve<IFeatureService>(), locator.Resolve<IAnalyticsManager>()));
            // The query executors for topics and sponsorships come from
            // AppSetup.RegisterQueryExecutors at the end of this method. They are registered
            // before these lazy factories can first run.
            locator.RegisterLazySingleton<ITopicsManager>(() => new TopicsManager(locator.Resolve<IConfigurationManager>(), locator.Resolve<IQueryExecutor<TopicsQuery, Core.Models.Topics>>(), locator.Resolve<IFavoritesManager>()));
            locator.RegisterLazySingleton<ISponsorshipsManager>(() => new SponsorshipsManager(locator.Resolve<IConfigurationManager>(), locator.Resolve<IFeatureService>(), locator.Resolve<IQueryExecutor<SponsorshipsQuery, Core.Models.Sponsorships>>()));
            locator.RegisterLazySingleton<INewsletterSubscriptionService>(() => new NewsletterSubscriptionService(locator.Resolve<IConfigurationManager>()));
            locator.RegisterLazySingleton<ILaunchHandler>(() => new ServicesLaunchHandler(locator.Resolve<IFeatureService>(), locator.Resolve<IMarketization>(), locator.Resolve<IMarketChangeService>()));

            // The navigation registry is filled now and registered as an instance, because the
            // view dispatcher below takes it directly rather than through the locator.
            var navigationRegistry = new NavigationRegistry();
            AppSetup.RegisterNavigationDefinitions(navigationRegistry);
            locator.RegisterSingleton(navigationRegistry);
            locator.RegisterLazySingleton<INavigator>(() => new Navigator(
                new AndroidViewDispatcher(navigationRegistry, new TransitionRegistry(), (BaseApplication)application, locator.Resolve<IDataStore>()),
                locator.Resolve<IDataStore>(),
                locator.Resolve<IAnalyticsManager>()));
            // Built on first use, since CreateUrlDispatchers resolves the services manager and
            // asks it for every service.
            locator.RegisterLazySingleton(() => CreateUrlDispatchers());

            // Resolving WelcomeService reads IAppInfo.AppVersion, so InitializeAppInfo must have
            // run by then.
            locator.RegisterLazySingleton(() => new WelcomeService(locator.Resolve<IFeatureService>(), locator.Resolve<ISettingsContainer>(), locator.Resolve<IAppInfo>().AppVersion));
            locator.RegisterLazySingleton<IWelcomeFlow>(() => new AndroidWelcomeFlow(locator.Resolve<WelcomeService>(), locator.Resolve<IConfigurationManager>(), locator.Resolve<INavigator>()));
            locator.RegisterLazySingleton(() => new WelcomeFlowBuilder(locator.Resolve<INavigator>(), locator.Resolve<IWelcomeFlow>()));

            AppSetup.RegisterQueryExecutors(locator);

            State = SetupStates.Critical;
        }

        /// <summary>
        /// Creates the card layout factory manager with every section, stream and behaviour type the layouts name.
        /// </summary>
        public void InitializeCardLayoutFactoryManager()
        {
            // Initialize runs before any factory is registered, and WarmUp runs after the core and
            // all four plugin registrations.
            var manager = new CardLayoutFactoryManager();
            manager.Initialize();
            CardLayoutFactoryRegistration.RegisterFactories(manager);
            new Plugins.News.PluginSetup().RegisterCardStreamFactories(manager);
            new Plugins.People.PluginSetup().RegisterCardStreamFactories(manager);
            new Plugins.Learning.PluginSetup().RegisterCardStreamFactories(manager);
            new Plugins.Newsletters.PluginSetup().RegisterCardStreamFactories(manager);
            manager.WarmUp(FactoryWarmUp.Data);

            // Registered as a finished object; InitializeCorePlatformServicesAsync resolves it, so
            // this step must come before that one.
            Locator.Instance.RegisterSingleton(manager);
        }

        /// <summary>
        /// Sets up the market, which reads the market's configuration.
        /// </summary>
        public Task InitializeSignInStartAsync()
        {
            // The first resolve here builds the market change service together with the
            // configuration, market and feature services it needs.
            return Locator.Instance.Resolve<IMarketChangeService>().SetupInitialMarketAsync();
        }

        /// <summary>
        /// Registers the view models and the card streams.
        /// </summary>
        public void InitializeIOC()
        {
            var locator = Locator.Instance;

            locator.RegisterLazySingleton<ICardLayoutStyleManager>(() =>
            {
                var styleManager = new CardLayoutStyleManager(locator.Resolve<ISettingsContainer>());
                styleManager.RegisterCardLayoutStyle(new StandardCardLayoutStyle(locator.Resolve<IStrings>(), locator.Resolve<IScreen>()));
                styleManager.RegisterCardLayoutStyle(new TextCardLayoutStyle(locator.Resolve<IStrings>(), locator.Resolve<IScreen>()));
                styleManager.Initialize();
                return styleManager;
            });

            AppSetup.RegisterViewModelFactories(locator);
        }

        /// <summary>
        /// Opens the cache, loads the card layouts, creates the notification channels and schedules the background updater.
        /// </summary>
        public async Task InitializeCorePlatformServicesAsync()
        {
            var locator = Locator.Instance;

            // After this ConfigureAwait(false), the rest of the method may run on a thread pool
            // thread, including the push notification and background updater setup.
            await locator.Resolve<ICacheManager>().InitializeCacheAsync().ConfigureAwait(false);

            // The default layout ships as an embedded resource of this assembly; the using block
            // disposes the stream once InitializeLayoutsAsync completes.
            using (var defaultLayout = typeof(AndroidSetup).Assembly.GetManifestResourceStream(AssetPaths.DefaultLayoutAssetPath))
            {
                await locator.Resolve<CardLayoutFactoryManager>().InitializeLayoutsAsync(defaultLayout, locator.Resolve<IFolderWrapper>()).ConfigureAwait(false);
            }

            AndroidMemoryUtilities.Instance.Initialize();
            AppSetup.RegisterPushNotifications(application);
            // Schedules the background updater through the application; a background run calls
            // PreloadViewModelsAsync, which refreshes the topics.
            new BackgroundUpdaterManager(locator.Resolve<IConfigurationManager>(), application).Schedule();

            State = SetupStates.PreloadViewModels;
        }

        /// <summary>
        /// Loads the topics (a new query through the caches, so a background run refreshes them), the shell's view
        /// model and the pages of its Topics and More hubs, so the first screen has its data and links find their page.
        /// </summary>
        public async Task PreloadViewModelsAsync()
        {
            // GetForWelcomeScreen returns a function; the trailing () starts the fetch, and the
            // result is awaited before the ordered topics are read.
            await WelcomePrefetch.GetForWelcomeScreen(Locator.Instance.Resolve<IConfigurationManager>(), Locator.Instance.Resolve<IQueryExecutor<TopicsQuery, Core.Models.Topics>>())().ConfigureAwait(false);
            await Locator.Instance.Resolve<ITopicsManager>().GetOrderedTopicsAsync().ConfigureAwait(false);
            // Resolving the shell's view model builds it without starting it; the two hub view
            // models after it are started one after the other.
            Locator.Instance.Resolve<Core.ViewModels.ChromeViewModel>();
            await Locator.Instance.Resolve<Core.ViewModels.MyHubViewModel>().StartAsync().ConfigureAwait(false);
            await Locator.Instance.Resolve<Core.ViewModels.ExploreHubViewModel>().StartAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Runs once, from the first activity: shows the welcome flow on a first run, else opens the launch link.
        /// </summary>
        public async Task InitializeOnceAsync(Activity activity, Application app, string launchUri, Intent intent)
        {
            // Set before the welcome flow is awaited, so State already reads Finished while the
            // flow is still showing.
            State = SetupStates.Finished;

            var welcomeFlowBuilder = Locator.Instance.Resolve<WelcomeFlowBuilder>();
            if (welcomeFlowBuilder.ShouldShow)
            {
                // The welcome flow is awaited without ConfigureAwait(false), so the deep link
                // check below resumes on the caller's context.
                await welcomeFlowBuilder.StartAsync();
            }

            // The welcome steps skip themselves once shown: then the app opens the link it was launched with
            if (welcomeFlowBuilder.ShowCount == 0 && !string.IsNullOrEmpty(launchUri))
            {
                // Runs only when no welcome step was shown in this run and a launch link was
                // given.
                LaunchUriHelper.ProcessDeepLink(launchUri);
            }
        }

        /// <summary>
        /// Settings links get their own dispatcher. Every service the services manager lists is
        /// dispatched by its Id to its view model type, in the manager's order.
        /// </summary>
        private static NavigationUrlDispatcherRegistry CreateUrlDispatchers()
        {
            var registry = new NavigationUrlDispatcherRegistry();
            registry.RegisterDispatcher("settings", new SettingsDispatcher());
            foreach (var service in Locator.Instance.Resolve<IServicesManager>().GetOrderedServices())
            {
                registry.RegisterDispatcher(service.Id, new ViewModelDispatcher(service.ViewModelType));
            }
            return registry;
        }
    }
}
