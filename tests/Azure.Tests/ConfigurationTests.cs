/*
 * Tests market switching on a PrebuiltDictionaryConfigurationManager through a
 * MarketChangeService. CreateServices starts from a fresh app data folder and wires Marketization,
 * the configuration manager and a FeatureService into the service, so no stored market carries
 * over between tests. Each test then checks which dictionary values the configuration exposes
 * after a market change.
 */
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Features;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Settings;
using Xunit;

namespace Azure.Tests
{
    public class ConfigurationTests
    {
        private static (PrebuiltDictionaryConfigurationManager, MarketChangeService) CreateServices()
        {
            // This runs before any service is built, so settings saved by an earlier test are not
            // read back.
            AppDataFolder.UseFresh();
            var marketization = new Marketization(new CrossSettingsContainer());
            var configuration = new PrebuiltDictionaryConfigurationManager(marketization);
            var features = new FeatureService(configuration, Logger.Instance);
            return (configuration, new MarketChangeService(configuration, marketization, features));
        }

        [Fact]
        public async Task MarketChangeReadsThatMarketsDictionary()
        {
            var (configuration, marketChange) = CreateServices();
            await marketChange.SetupInitialMarketAsync();
            Assert.Equal("en-us", configuration.Custom.GetString("Market"));

            await marketChange.SetCurrentMarketAsync("ja-JP");

            // The market is reported in upper case while the dictionary's own Market value is
            // lower case, so ja-JP reads as JA-JP and ja-jp.
            Assert.Equal("JA-JP", configuration.Market);
            Assert.Equal("ja-jp", configuration.Custom.GetString("Market"));
            Assert.Equal("Azure", configuration.Custom.GetString("AppTopic"));
            Assert.True(configuration.Manifest.Features["WelcomeExperience"].IsEnabled);
        }

        [Fact]
        public async Task MarketWithoutDictionaryFallsBackToEnUs()
        {
            var (configuration, marketChange) = CreateServices();

            // There is no SetupInitialMarketAsync here. Changing to a market without a dictionary
            // still initializes the configuration, with en-us values but the requested market.
            await marketChange.SetCurrentMarketAsync("de-DE");

            Assert.Equal("DE-DE", configuration.Market);
            Assert.True(configuration.IsInitialized);
            Assert.Equal("en-us", configuration.Custom.GetString("Market"));
        }
    }
}
