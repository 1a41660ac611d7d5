using Shared.Core.Infrastructure.Configuration.Manifest;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Configuration
{
    /// <summary>
    /// Await InitializeAsync before reading Market, FallbackMarket, Custom or Manifest, which
    /// expose the loaded configuration and have no setters here.
    /// </summary>
    public interface IConfigurationManager
    {
        /// <summary>
        /// Gets the market to be used.
        /// </summary>
        /// <value>
        /// The target market.
        /// </value>
        string Market { get; }

        /// <summary>
        /// Gets the market that is used if the target <see cref="Market" /> is unsupported.
        /// </summary>
        string FallbackMarket { get; }

        /// <summary>
        /// Gets the current configuration of the app in the current environment
        /// </summary>
        DictionaryConfigurationItem Custom { get; }

        /// <summary>
        /// Gets the configuration manifest.
        /// </summary>
        AppManifest Manifest { get; }

        /// <summary>
        /// Initializes the ConfigurationManager
        /// </summary>
        /// <returns></returns>
        Task InitializeAsync();
    }
}
