namespace Shared.Core.Infrastructure.Configuration.PlatformSpecific
{
    /// <summary>
    /// Info about Android.
    /// </summary>
    public class AndroidPlatformSpecificConfig : IPlatformSpecificConfig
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
                return "android";
            }
        }

    }
}
