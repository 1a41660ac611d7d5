namespace Shared.Core.Infrastructure.Configuration.PlatformSpecific
{
    /// <summary>
    /// Mock Platform Specific Config.
    /// </summary>
    /// <seealso cref="Shared.Core.Infrastructure.Configuration.PlatformSpecific.IPlatformSpecificConfig" />
    public class MockPlatformSpecificConfig : IPlatformSpecificConfig
    {
        /// <summary>
        /// Gets the name of the platform.
        /// </summary>
        /// <value>
        /// The name of the platform.
        /// </value>
        public string PlatformName { get; set; }
    }
}
