/*
 * Deep-link behaviour is tested at two levels: scripted sessions on a simulated device, and direct
 * calls on the link parser, launch handler, feature service and sponsorship manager. Device tests
 * start a local content server, build an AzureDevice on a fresh app-data folder, and send text
 * commands such as "open", "tap" and "back". Each command returns the printed screen, and the
 * tests assert on that text. The unit tests wire the services by hand in the same order the launch
 * handler needs them. Several tests share process-wide state (the app-data folder, Xamarin
 * preferences, the TZ variable) and reset or restore it themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ContentApi;
using Device;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Features;
using Shared.Core.Infrastructure.Launch;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.Queries;
using Shared.Core.Infrastructure.Settings;
using Shared.Core.Infrastructure.Sponsorships;
using Shared.Core.Models;
using Xunit;

namespace Azure.Tests
{
    public class DeepLinkTests
    {
        /// <summary>Starts the device and passes the welcome flow if it shows; returns every screen printed meanwhile.</summary>
        internal static string Start(AzureDevice device)
        {
            // Device.Start's output is followed by up to two welcome screens, each dismissed
            // through its own button. A newsletter screen gets "Not now", and any other welcome
            // screen gets "Done". The cap of two steps keeps the loop finite if a welcome screen
            // never goes away.
            var screens = device.Start();
            for (var step = 0; step < 2 && Activity(device.Screen).EndsWith("WelcomeActivity"); step++)
            {
                screens += device.Execute(Activity(device.Screen).StartsWith("Newsletter") ? "tap Not now" : "tap Done");
            }

            return screens;
        }

        /// <summary>
        /// The screen's first line not beginning with "!" is taken as the activity name, so
        /// "!"-prefixed lines ahead of it are skipped. First throws if every line starts with "!".
        /// </summary>
        internal static string Activity(string screen) => screen.Split('\n').First(line => !line.StartsWith("!")).Trim();

        [Fact]
        public void J12_ALinkOpenedWhileTheAppRunsDispatchesToTheHubOfTheServiceItNames()
        {
            // Each test gets its own server on a free loopback prefix and a fresh data folder, so
            // no test sees another's state.
            using var server = new ContentApiServer(DownloadTests.FreeLoopbackPrefix());
            server.Start();
            using var device = new AzureDevice(server.Prefix, AppDataFolder.UseFresh());
            Start(device);

            // The link arrives while the app is already past its welcome flow, so it must dispatch
            // inside the running shell.
            var screen = device.Execute("open launch://people");

            Assert.StartsWith("ChromeActivity", screen);
            Assert.Contains("fragments: PeopleHubFragment > PeopleCardsFragment", screen);
            Assert.Contains("fragments: MyHubFragment > SettingsFragment", device.Execute("open chrome://settings"));
            // a theme change there recreates the shell, which does not open its link again
            Assert.DoesNotContain("crash:", device.Execute("tap Dark theme"));
            device.Execute("tap News");
            Assert.StartsWith("WebContentActivity", device.Execute("tap Azure Functions Flex Consumption plan is generally available"));
            Assert.Contains("fragments: LearningHubFragment", device.Execute("open launch://learning"));
        }

        [Fact]
        public void J13_TheMarketFollowsThePhonesLocaleAndADeepLinkChangesIt()
        {
            using var server = new ContentApiServer(DownloadTests.FreeLoopbackPrefix());
            server.Start();
            // The market starts from the device locale, and the "Report an issue" page it loads
            // shows which market is active.
            using var device = new AzureDevice(server.Prefix, AppDataFolder.UseFresh(), locale: "ja-JP");
            Start(device);

            device.Execute("tap moreActionsButton");
            Assert.Contains("web page loaded: https://publisher.example", device.Execute("tap Report an issue"));

            device.Execute("back");
            // The SetMarket parameter switches the market, and the same menu path then loads a
            // different page.
            device.Execute("open launch://news?SetMarket=en-US");
            device.Execute("tap moreActionsButton");
            Assert.Contains("web page loaded: https://newsapp.example", device.Execute("tap Report an issue"));
        }

        [Fact]
        public void J13_AnEnglishPhoneInAnIndianTimeZoneTakesIndiaAsItsRegion()
        {
            using var server = new ContentApiServer(DownloadTests.FreeLoopbackPrefix());
            server.Start();
            // The current TZ value is saved, replaced, and restored in finally. ClearCachedData
            // makes TimeZoneInfo re-read the zone both when changing TZ and when restoring it.
            var timeZone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Asia/Kolkata");
            TimeZoneInfo.ClearCachedData();
            try
            {
                using var device = new AzureDevice(server.Prefix, AppDataFolder.UseFresh(), locale: "en-US");
                Start(device);
                device.Execute("open launch://news?SetMarket=ko-KR");

                // The stored value starts with "EN;IN;" although the link asked for ko-KR. The
                // assertion expects the language from the en-US locale and the region from the
                // Kolkata zone.
                Assert.StartsWith("EN;IN;", Xamarin.Essentials.Preferences.Get(Marketization.LanguageLocationAndMarketKey, string.Empty));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", timeZone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void J15_EnablingSponsorshipsByADeepLinkShowsTheBannerThatOpensTheSponsor()
        {
            using var server = new ContentApiServer(DownloadTests.FreeLoopbackPrefix());
            server.Start();
            using var device = new AzureDevice(server.Prefix, AppDataFolder.UseFresh());
            // The banner is absent before the feature is on.
            Assert.DoesNotContain("#sponsor_banner", Start(device));

            Assert.Contains("#sponsor_banner_text \"Today's news is brought to you by\"", device.Execute("open launch://news?EnableFeature=Sponsorships"));

            var screen = device.Execute("tap sponsor_banner_image");
            Assert.StartsWith("WebContentActivity", screen);
            Assert.Contains("web page loaded: https://contoso.example.com/", screen);

            // the sponsored card among the news cards (a tablet shows it) opens in the external browser, its default
            using var tablet = new AzureDevice(server.Prefix, AppDataFolder.UseFresh(), "tablet");
            Start(tablet);
            tablet.Execute("open launch://news?EnableFeature=Sponsorships");
            Assert.Contains("sent outside the app: android.intent.action.VIEW https://contoso.example.com/azure-trial", tablet.Execute("tap Ship to Azure in minutes"));
        }

        [Fact]
        public void OnlyLaunchAndChromeLinksOutsideWebViewsAreAppLinks()
        {
            // Rejected links: an unknown scheme, an https address, a launch link carrying
            // appwebview=true, and text that is not a URL.
            Assert.False(AppUrlHandler.CanHandleUrlAsProtocol("foo://settings", out _));
            Assert.False(AppUrlHandler.CanHandleUrlAsProtocol("https://newsapp.example/settings", out _));
            Assert.False(AppUrlHandler.CanHandleUrlAsProtocol("launch://settings?appwebview=true", out _));
            Assert.False(AppUrlHandler.CanHandleUrlAsProtocol("not a url", out _));

            // The uppercase scheme is accepted, and the parameter is found as "section" although
            // it was sent as "Section".
            Assert.True(AppUrlHandler.CanHandleUrlAsProtocol("CHROME://settings/privacy?Section=Topics", out var link));
            Assert.Equal(("settings", "privacy", "Topics"), (link.Host, link.Path, link.GetParameter("section")));
        }

        [Fact]
        public async Task LaunchLinksSetFeaturesWithTheirSubArgumentsUntilAMarketChangeResetsThem()
        {
            // Wiring order: the market comes first, then configuration, features, the
            // market-change service and the handler. SetupInitialMarketAsync runs before any link
            // is handled.
            AppDataFolder.UseFresh();
            var marketization = new Marketization(new CrossSettingsContainer());
            var configuration = new PrebuiltDictionaryConfigurationManager(marketization);
            var features = new FeatureService(configuration, Logger.Instance);
            var marketChange = new MarketChangeService(configuration, marketization, features);
            var handler = new ServicesLaunchHandler(features, marketization, marketChange);
            await marketChange.SetupInitialMarketAsync();

            // EnableFeature takes a comma list. "UseProxy.address" becomes the "address" argument
            // of UseProxy only, so Sponsorships gets an empty argument set. DisableFeature
            // switches WelcomeExperience off.
            await handler.HandleLaunchParametersAsync(ProtocolUriUtil.ParseCustomProtocolUri("launch://app?EnableFeature=UseProxy,Sponsorships&UseProxy.address=http://127.0.0.1:9/&DisableFeature=WelcomeExperience"));
            Assert.True(features.IsFeatureEnabled("UseProxy", out var proxy));
            Assert.Equal("http://127.0.0.1:9/", proxy["address"]);
            Assert.True(features.IsFeatureEnabled("Sponsorships", out var none));
            Assert.Empty(none);
            Assert.False(features.IsFeatureEnabled("WelcomeExperience"));

            // An unknown market leaves EN-US in place, and because no change happened the enabled
            // features survive.
            await handler.HandleLaunchParametersAsync(ProtocolUriUtil.ParseCustomProtocolUri("launch://app?SetMarket=xx-XX"));
            Assert.Equal("EN-US", marketization.GetCurrentMarket());
            Assert.True(features.IsFeatureEnabled("Sponsorships"));

            // A real market change resets every feature to its default: the two link-enabled
            // features turn off and WelcomeExperience comes back. The custom "Market" entry is
            // stored in lower case, while GetCurrentMarket reports upper case. A new Marketization
            // reading "JA-JP" shows the change was persisted.
            await handler.HandleLaunchParametersAsync(ProtocolUriUtil.ParseCustomProtocolUri("launch://app?SetMarket=ja-JP"));
            Assert.Equal("ja-jp", configuration.Custom.GetString("Market"));
            Assert.False(features.IsFeatureEnabled("UseProxy"));
            Assert.False(features.IsFeatureEnabled("Sponsorships"));
            Assert.True(features.IsFeatureEnabled("WelcomeExperience"));
            Assert.Equal("JA-JP", new Marketization(new CrossSettingsContainer()).GetCurrentMarket());
        }

        /// <summary>
        /// A stub executor counts its calls and returns two sponsorships. The second lists
        /// TopicPage before NewsPage.
        /// </summary>
        private sealed class TodaySponsorships : IQueryExecutor<SponsorshipsQuery, Sponsorships>
        {
            public int Runs { get; private set; }

            public Task<Sponsorships> ExecuteAsync(SponsorshipsQuery query, CancellationToken cancellationToken = default)
            {
                Runs++;
                return Task.FromResult(new Sponsorships
                {
                    Value = new List<Sponsorship>
                    {
                        new Sponsorship { Sponsor = new Sponsor { Name = "People" }, Placements = new List<string> { "PeoplePage" } },
                        new Sponsorship { Sponsor = new Sponsor { Name = "News" }, Placements = new List<string> { "TopicPage", "NewsPage" } },
                    }
                });
            }
        }

        [Fact]
        public async Task TheSponsorshipShownIsTheFirstPlacedOnThePageOnceTheFeatureIsOn()
        {
            AppDataFolder.UseFresh();
            var configuration = new PrebuiltDictionaryConfigurationManager(new Marketization(new CrossSettingsContainer()));
            await configuration.InitializeAsync();
            var features = new FeatureService(configuration, Logger.Instance);
            var sponsorships = new TodaySponsorships();
            var manager = new SponsorshipsManager(configuration, features, sponsorships);

            // With the feature off the manager returns null without running the query.
            Assert.Null(await manager.GetSponsorshipAsync("NewsPage"));
            Assert.Equal(0, sponsorships.Runs);

            features.SetFeatureAvailability("Sponsorships", true);
            // NewsPage matches the second sponsorship's placements, and PeoplePage matches the
            // first.
            Assert.Equal("News", (await manager.GetSponsorshipAsync("NewsPage")).Sponsor.Name);
            Assert.Equal("People", (await manager.GetSponsorshipAsync("PeoplePage")).Sponsor.Name);
            // Placement matching is case-sensitive, so "newspage" finds nothing. The three lookups
            // run the query once, so its result is reused across calls.
            Assert.Null(await manager.GetSponsorshipAsync("newspage"));
            Assert.Equal(1, sponsorships.Runs);
        }
    }
}
