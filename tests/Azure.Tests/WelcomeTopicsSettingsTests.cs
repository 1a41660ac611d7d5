/*
 * Runs the welcome flow, the Topics and More tabs and the settings end to end. Each test starts a
 * local content API server on a free loopback prefix, drives a device with text commands and
 * asserts on the screen text that each command returns. Helpers find a screen line by its start
 * and get the device past the two welcome screens.
 */
using System.Linq;
using ContentApi;
using Device;
using Xunit;

namespace Azure.Tests
{
    /// <summary>The welcome flow, the Topics and More tabs and the settings, through the device.</summary>
    public class WelcomeTopicsSettingsTests
    {
        /// <summary>
        /// Returns an empty string rather than null when no line matches, so Contains and
        /// DoesNotContain can take the result directly.
        /// </summary>
        private static string Line(string screen, string start) =>
            screen.Split('\n').FirstOrDefault(line => line.TrimStart().StartsWith(start)) ?? string.Empty;

        /// <summary>
        /// Not now skips the newsletter screen and Done closes the topics screen, which leaves the
        /// device on the chrome.
        /// </summary>
        private static AzureDevice StartPastWelcome(ContentApiServer server)
        {
            var device = new AzureDevice(server.Prefix, AppDataFolder.UseFresh());
            device.Start();
            device.Execute("tap Not now");
            device.Execute("tap Done");
            return device;
        }

        [Fact]
        public void J2_WelcomeChecksTheEmailSubscribesFollowsThePickedTopicAndShowsOnce()
        {
            using var server = new ContentApiServer(DownloadTests.FreeLoopbackPrefix());
            server.Start();
            // The folder is kept so that a second device can start on the same app data.
            var folder = AppDataFolder.UseFresh();
            using (var device = new AzureDevice(server.Prefix, folder))
            {
                Assert.StartsWith("NewsletterSubscriptionWelcomeActivity", device.Start());
                // An empty email and an email without a dotted domain each give an error and
                // subscribe nobody.
                Assert.Contains("#emailTextError \"Please enter your email address.\"", device.Execute("tap Subscribe"));
                device.Execute("type emailInput me@example");
                Assert.Contains("#emailTextError \"Please enter a valid email address.\"", device.Execute("tap Subscribe"));
                Assert.Empty(server.SubscriberEmails);
                device.Execute("type emailInput me@example.com");
                // A valid email reaches the server and moves on to the topics welcome.
                Assert.StartsWith("TopicsWelcomeActivity", device.Execute("tap Subscribe"));
                Assert.Contains("me@example.com", server.SubscriberEmails);

                device.Execute("tap Azure Cosmos DB");
                var news = device.Execute("tap Done");
                Assert.StartsWith("ChromeActivity", news);
                // The topic picked in the welcome shows up among the hub tabs.
                Assert.Contains("Cosmos DB", Line(news, "#hub_tablayout"));
            }

            // The first device is disposed before the second one starts on the same folder; the
            // second goes straight to the news hub, so the welcome shows only once.
            using (var restarted = new AzureDevice(server.Prefix, folder))
            {
                Assert.Contains("NewsHubFragment", restarted.Start());
            }
        }

        [Fact]
        public void J8_TopicsTabFollowsUnfollowsAndOpensAFollowedTopicInItsHub()
        {
            using var server = new ContentApiServer(DownloadTests.FreeLoopbackPrefix());
            server.Start();
            using var device = StartPastWelcome(server);
            Assert.Contains("[0] Azure Functions", device.Execute("tap Topics"));

            // Taps the follow icon of the first topic card, Azure Functions, which puts Functions
            // into the hub tabs.
            device.Execute("tap topicCardAddRemoveIcon");
            Assert.Contains("Functions", Line(device.Execute("tap People"), "#hub_tablayout"));
            device.Execute("tap Topics");
            var opened = device.Execute("tap Azure Functions");
            Assert.Contains("NewsHubFragment", opened);
            // Opening the followed topic lists its tab with a leading asterisk.
            Assert.Contains("*Functions", Line(opened, "#hub_tablayout"));

            device.Execute("tap Topics");
            // The same icon unfollows the topic, and its tab disappears from another hub.
            device.Execute("tap topicCardAddRemoveIcon");
            Assert.DoesNotContain("Functions", Line(device.Execute("tap Learning"), "#hub_tablayout"));
        }

        [Fact]
        public void J9_MoreTabListsTheServicesAndOpensTheTappedOnesHub()
        {
            using var server = new ContentApiServer(DownloadTests.FreeLoopbackPrefix());
            server.Start();
            using var device = StartPastWelcome(server);

            var more = device.Execute("tap More");
            Assert.Contains("ExploreHubFragment > ServiceCardsFragment", more);
            // The More list shows Newsletters as card 3, with its description.
            Assert.Contains("[3] Newsletters | Newsletter issues, and a subscription.", more);
            Assert.Contains("fragments: NewslettersHubFragment", device.Execute("tap Newsletters"));
            Assert.Contains("ExploreHubFragment > ServiceCardsFragment", device.Execute("tap More"));
        }

        [Fact]
        public void J10_SettingsRethemeOpenTheirPagesAndTheSystemScreenAndGoToTopics()
        {
            using var server = new ContentApiServer(DownloadTests.FreeLoopbackPrefix());
            server.Start();
            using var device = StartPastWelcome(server);
            device.Execute("tap Topics");
            // The settings are reached through the Overview entry on the Topics tab, where the
            // dark theme starts on.
            Assert.Contains("Dark theme | [on]", device.Execute("tap Overview"));

            // Turning the dark theme off recreates the chrome activity with the light theme.
            var light = device.Execute("tap Dark theme");
            Assert.Contains("recreated: ChromeActivity (theme AppTheme_Light)", light);
            Assert.Contains("Dark theme | [off]", light);
            Assert.Contains("web page loaded: https://newsapp.example:443/azure/contributing/", device.Execute("tap Report feedback"));
            device.Execute("back");
            Assert.Contains("web page loaded: https://newsapp.example:443/privacy-policy", device.Execute("tap Contact info"));
            device.Execute("back");
            // Notifications hand off to the system's app notification settings.
            Assert.Contains("sent outside the app: android.settings.APP_NOTIFICATION_SETTINGS", device.Execute("tap Notifications"));
            Assert.Contains("MyHubFragment > TopicCardsFragment", device.Execute("tap Follow topics"));
        }
    }
}
