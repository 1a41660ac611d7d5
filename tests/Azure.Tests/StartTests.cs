/*
 * Starts the content API server on a free loopback prefix and a device on a fresh app-data folder,
 * then checks that the first screen is the chrome activity with its News and Topics tabs, a news
 * card and no crash line.
 */
using ContentApi;
using Device;
using Xunit;

namespace Azure.Tests
{
    public class StartTests
    {
        [Fact]
        public void J1_TheAppStartsOnAPhoneWithItsBottomTabsAndTheNewsCards()
        {
            using var server = new ContentApiServer(DownloadTests.FreeLoopbackPrefix());
            server.Start();
            using var device = new AzureDevice(server.Prefix, AppDataFolder.UseFresh());

            DeepLinkTests.Start(device);
            var screen = device.Screen;

            Assert.Equal("ChromeActivity", DeepLinkTests.Activity(screen));
            Assert.Contains("\"News\" (tap)", screen);
            Assert.Contains("\"Topics\" (tap)", screen);
            Assert.Contains("Azure Functions Flex Consumption plan is generally available", screen);
            Assert.DoesNotContain("crash:", screen);
        }
    }
}
