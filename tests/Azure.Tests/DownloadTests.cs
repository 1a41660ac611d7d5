/*
 * Exercises the download path from query to HTTP and the SQLite cache. The server is either a
 * ContentApiServer on a loopback port or a raw listener that never answers. StartDownloaderAsync
 * resets app data and the memory cache, and points the news endpoint's URL template at the given
 * base URL through a stored configuration override. It then builds the configuration, cache
 * manager, feature service and DataDownloader and registers them on a new Locator.Instance. The
 * tests run news queries or DownloadDataAsync calls and check request counts, expiry, retries on
 * timeout and cache contents; one test drives an AzureDevice instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ContentApi;
using Plugins.News.Infrastructure.Queries;
using Plugins.News.Models;
using Shared.Android.Infrastructure.FileSystem;
using Shared.Android.Infrastructure.Networking;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.AppInfo;
using Shared.Core.Infrastructure.Caching;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Downloaders;
using Shared.Core.Infrastructure.Exceptions;
using Shared.Core.Infrastructure.Features;
using Shared.Core.Infrastructure.FileSystem;
using Shared.Core.Infrastructure.Hash;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Networking;
using Shared.Core.Infrastructure.Queries;
using Shared.Core.Infrastructure.Settings;
using Shared.Core.Infrastructure.Sqlite;
using Xunit;

namespace Azure.Tests
{
    public class DownloadTests
    {
        /// <summary>
        /// An empty Path and page 1 for the news endpoint's template, passed as both dictionaries
        /// of DownloadDataAsync.
        /// </summary>
        private static readonly Dictionary<string, string> FirstNewsPage = new Dictionary<string, string> { { "Path", "" }, { "Page", "1" } };

        internal static string FreeLoopbackPrefix()
        {
            // Port 0 asks the OS for a free port; the listener is stopped at once so the server
            // can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return $"http://127.0.0.1:{port}/";
        }

        private static async Task<IDataDownloader> StartDownloaderAsync(string newsBaseUrl)
        {
            AppDataFolder.UseFresh();
            MemCacheObjectManager.RemoveAll();
            // The override is stored before the configuration manager is created so that
            // InitializeAsync picks up the local news URL. Doubled braces keep {Path} and {Page}
            // literal in the interpolated string.
            Xamarin.Essentials.Preferences.Set(PrebuiltDictionaryConfigurationManager.ConfigurationOverridesKey,
                $"Manifest.DataSources.NewsEndpoint.URLTemplate={newsBaseUrl}/news/{{Path}}/page/{{Page}}/");

            var locator = new Locator();
            // Each call installs a new locator, so registrations from an earlier test do not carry
            // over.
            Locator.Instance = locator;
            var configuration = new PrebuiltDictionaryConfigurationManager(new Marketization(new CrossSettingsContainer()));
            await configuration.InitializeAsync();
            locator.RegisterSingleton<ILogger>(Logger.Instance);
            locator.RegisterSingleton<IConfigurationManager>(configuration);
            locator.RegisterSingleton<IHashProvider>(new SHA1CryptoHashProvider());
            locator.RegisterSingleton<IAppInfo>(new AppInfoBase());
            var settings = new CrossSettingsContainer();
            // The cache manager gets the same configuration and a settings container created here,
            // each wrapped in a Lazy.
            var cacheManager = new CommonCacheManager(new Lazy<IConfigurationManager>(() => configuration), new Lazy<ISqlitePlatformStrategy>(() => new SqlitePlatformStrategy()),
                new Lazy<ISettingsContainer>(() => settings), new Lazy<IFolderWrapper>(() => new AndroidFolderWrapper(PCLStorage.FileSystem.Current.LocalStorage)));
            await cacheManager.InitializeCacheAsync();
            var features = new FeatureService(configuration, Logger.Instance);
            var downloader = new DataDownloader(new DataSourceManager(configuration), configuration,
                new HttpDownloader(new CrossConnectivityNetworkManager(), new AndroidHttpClientManager(features, new AndroidUserAgentInfo("Azure"))), cacheManager);
            locator.RegisterSingleton<IDataDownloader>(downloader);
            return downloader;
        }

        [Fact]
        public async Task NewsPageComesFromContentApiThenFromCacheWhenServerIsGone()
        {
            using var server = new ContentApiServer(FreeLoopbackPrefix());
            server.Start();
            await StartDownloaderAsync(server.BaseUrl);
            var configuration = Locator.Instance.Resolve<IConfigurationManager>();

            var page = await new CachedQueryExecutor<NewsQuery, NewsEntries>().ExecuteAsync(new NewsQuery(configuration, "", 1));

            // The first page holds 10 entries and names page 2 as the next one.
            Assert.Equal(10, page.Value.Count);
            Assert.Equal(2, page.NextPage);
            Assert.Contains(server.Requests, r => r.PathAndQuery == "/news/page/1/?");

            server.Stop();
            // Once the server is stopped and the memory cache cleared, the second query can only
            // be answered from the disk cache.
            MemCacheObjectManager.RemoveAll();
            var cached = await new CachedQueryExecutor<NewsQuery, NewsEntries>().ExecuteAsync(new NewsQuery(configuration, "", 1));

            Assert.Equal(page.Value.Select(e => e.Title), cached.Value.Select(e => e.Title));
        }

        [Fact]
        public void ClosingTheAppWritesWhatItDownloadedToTheCacheOnDisk()
        {
            using var server = new ContentApiServer(FreeLoopbackPrefix());
            server.Start();
            var folder = AppDataFolder.UseFresh();
            using var device = new Device.AzureDevice(server.Prefix, folder);
            DeepLinkTests.Start(device);

            // Going back from the start screen closes the app, which must flush the cache to disk.
            Assert.Contains("the app is closed", device.Execute("back"));
            using var cache = new SQLite.SQLiteConnection(System.IO.Path.Combine(folder, "cache", "cache.db"));
            // The cache file must hold one CacheEntry row for each request the server saw.
            Assert.Equal(server.Requests.Count, cache.ExecuteScalar<int>("select count(*) from CacheEntry"));
        }

        [Fact]
        public async Task ExpiryFollowsCacheControlAndAStaleEntryIsRefreshedBy304()
        {
            // MaxAgeSeconds = 0 makes each response stale at once, so the second download goes
            // back to the server.
            using var server = new ContentApiServer(FreeLoopbackPrefix()) { MaxAgeSeconds = 0 };
            server.Start();
            var downloader = await StartDownloaderAsync(server.BaseUrl);

            var first = await downloader.DownloadDataAsync("NewsEndpoint", FirstNewsPage, FirstNewsPage, null, new DownloadOptions());
            var second = await downloader.DownloadDataAsync("NewsEndpoint", FirstNewsPage, FirstNewsPage, null, new DownloadOptions());

            Assert.True(first.ExpiryTimeSpan < DateTimeOffset.UtcNow.AddSeconds(5), "max-age=0 overrides the default expiry of 300 s");
            Assert.Equal(2, server.Requests.Count);
            // There were two requests but the same response id and body, so the stale entry was
            // kept and revalidated rather than replaced.
            Assert.Equal(first.ResponseId, second.ResponseId);
            Assert.Equal(first.DataString, second.DataString);
        }

        [Fact]
        public async Task UnansweredRequestTimesOutThreeTimesThenFails()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var clients = new List<TcpClient>();
            // Accepts connections in a loop without ever replying, so every attempt times out; the
            // task is never awaited and its accept fails once the listener stops.
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    clients.Add(await listener.AcceptTcpClientAsync());
                }
            });
            var downloader = await StartDownloaderAsync($"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}");
            // No wait between retries and a 200 ms timeout keep the test short.
            var options = new DownloadOptions { WaitBeforeRetryMilliseconds = 0, NetworkTimeoutInMilliseconds = 200 };

            var error = await Assert.ThrowsAsync<PlatformHttpException>(() => downloader.DownloadDataAsync("NewsEndpoint", FirstNewsPage, FirstNewsPage, null, options));
            // The timeout surfaces as the inner exception of a PlatformHttpException.
            Assert.IsType<TimeoutException>(error.InnerException);

            listener.Stop();
            // Three accepted connections mean three attempts before the download failed.
            Assert.Equal(3, clients.Count);
        }

        [Fact]
        public async Task QueryOfADataSourceTheManifestLacksFails()
        {
            await StartDownloaderAsync("http://127.0.0.1:9");

            // FakeNewsQuery names a data source the manifest lacks, so the query fails with this
            // message before any request is sent.
            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => new CachedQueryExecutor<FakeNewsQuery, NewsEntries>().ExecuteAsync(new FakeNewsQuery(Locator.Instance.Resolve<IConfigurationManager>())));

            Assert.Equal("Data source FakeNewsEndpoint is not available.", error.Message);
        }
    }
}
