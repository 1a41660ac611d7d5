namespace Shared.Core.Infrastructure.Configuration.PlatformSpecific
{
    /// <summary>
    /// Information about IOS devices.
    /// </summary>
    public class IOSPlatformSpecificConfig : IPlatformSpecificConfig
    {
        /// <summary>
        /// Gets the name of the platform.
        /// </summary>
        /// <value>
        /// The name of the platform.
        /// </value>
        public string PlatformName
        {
            get
            {
                // A fixed lowercase name, the same for every instance.
                return "ios";
            }
        }

    }
}
