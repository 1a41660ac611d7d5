/*
 * Runs the app on an AzureDevice against a local ContentApiServer and checks its services rather
 * than its pages: the scheduled job, notification channels and topic subscriptions, analytics and
 * the crash log, and memory trimming. Each test starts its own server on a free loopback prefix
 * and a device on a fresh data folder, then starts the app through DeepLinkTests.Start, whose
 * returned screens are checked for start-time messages. Assertions read the printed screen text,
 * the server's recorded requests and files in the data folder.
 */
using System.IO;
using System.Linq;
using ContentApi;
using Device;
using Xunit;

namespace Azure.Tests
{
    public class AppServicesTests
    {
        [Fact]
        public void J16_TheScheduledJobPreloadsTheDataTheCachesLetGo()
        {
            // MaxAgeSeconds is zero here; the count below expects the job to fetch the topics once
            // more.
            using var server = new ContentApiServer(DownloadTests.FreeLoopbackPrefix()) { MaxAgeSeconds = 0 };
            server.Start();
            using var device = new AzureDevice(server.Prefix, AppDataFolder.UseFresh());
            Assert.Contains("jobs scheduled: job 1 BackgroundUpdaterJobService every 3600 s", DeepLinkTests.Start(device));
            // Topic requests made during start are counted first, so the job's own request is
            // exactly one more than this count.
            var topicsAsked = server.Requests.Count(r => r.PathAndQuery.StartsWith("/topics/"));

            var screen = device.Execute("job");

            Assert.Contains("! job 1 started: False", screen);
            Assert.Contains("Background Updater is running Finished.", screen);
            Assert.Equal(topicsAsked + 1, server.Requests.Count(r => r.PathAndQuery.StartsWith("/topics/")));
        }

        [Fact]
        public void J17_AtStartTheNotificationChannelsExistAndTheirTopicsAreSubscribed()
        {
            using var server = new ContentApiServer(DownloadTests.FreeLoopbackPrefix());
            server.Start();
            using var device = new AzureDevice(server.Prefix, AppDataFolder.UseFresh());

            var screens = DeepLinkTests.Start(device);

            Assert.Contains("notification channels: azure.app-events \"Events\", azure.app-news \"News\", azure.app-newsletters \"Newsletters\"", screens);
            Assert.Contains("topics subscribed: events, news, newsletters", screens);
        }

        [Fact]
        public void J18_NavigationAndCardTapsAreTrackedAndACrashWritesTheLogToLogDb()
        {
            using var server = new ContentApiServer(DownloadTests.FreeLoopbackPrefix());
            server.Start();
            var folder = AppDataFolder.UseFresh();
            using var device = new AzureDevice(server.Prefix, folder);
            DeepLinkTests.Start(device);

            Assert.Contains("analytics: open_service, Open People service", device.Execute("tap People"));
            Assert.Contains("analytics: open_content, Open content", device.Execute("open launch://app?Url=https://contoso.example.com/"));
            // Navigating and tapping alone write no log.db; only the crash below does.
            Assert.False(File.Exists(Path.Combine(folder, "log.db")));

            Assert.Contains("crash: InvalidOperationException", device.Execute("crash"));
            // The log written at the crash holds the navigation done before it.
            Assert.Contains("Navigate to WebContentViewModel", File.ReadAllText(Path.Combine(folder, "log.db")));

            // The next start sends the crash report with log.db attached, and log.db goes
            using var next = new AzureDevice(server.Prefix, folder);
            // A second device on the same folder loads the app afresh; its start finds log.db and
            // reports the crash with it attached.
            Assert.Contains("crash report sent: log.db (", next.Start());
            Assert.False(File.Exists(Path.Combine(folder, "log.db")));
        }

        [Fact]
        public void J21_TrimmingMemoryClearsTheCachesWithoutAnError()
        {
            using var server = new ContentApiServer(DownloadTests.FreeLoopbackPrefix());
            server.Start();
            using var device = new AzureDevice(server.Prefix, AppDataFolder.UseFresh());
            DeepLinkTests.Start(device);

            var screen = device.Execute("trim");

            // One trim command is expected to record the analytics event and clear Glide's image
            // memory, with no error-level (E/) line logged.
            Assert.Contains("analytics: running_low_on_memory, Device running low on memory", screen);
            Assert.Contains("image memory cleared: Glide", screen);
            Assert.DoesNotContain("error logged: E/", screen);
        }
    }
}
