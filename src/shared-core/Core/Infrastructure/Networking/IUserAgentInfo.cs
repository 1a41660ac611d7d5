namespace Shared.Core.Infrastructure.Networking
{
    /// <summary>
    /// Provides access to the device's user agent which is typically used when calling internal-only web services
    /// </summary>
    public interface IUserAgentInfo
    {
        /// <summary>
        /// The name of product, i.e. "MyApp (Android 10 / API 29)"
        /// </summary>
        string ProductName { get; }

        /// <summary>
        /// The version of the product, i.e. "13.5.7690"
        /// </summary>
        string ProductVersion { get; }
    }
}
