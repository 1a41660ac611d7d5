using System.Linq;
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

            var screen = device.Start();
            for (var step = 0; step < 2 && Activity(screen).EndsWith("WelcomeActivity"); step++)
            {
                screen = device.Execute(Activity(screen).StartsWith("Newsletter") ? "tap Not now" : "tap Done");
            }

            Assert.Equal("ChromeActivity", Activity(screen));
            Assert.Contains("\"News\" (tap)", screen);
            Assert.Contains("\"Topics\" (tap)", screen);
            Assert.Contains("Azure Functions Flex Consumption plan is generally available", screen);
            Assert.DoesNotContain("crash:", screen);
        }

        private static string Activity(string screen) => screen.Split('\n').First(line => !line.StartsWith("!")).Trim();
    }
}
