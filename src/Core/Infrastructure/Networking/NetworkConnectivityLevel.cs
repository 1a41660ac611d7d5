namespace Shared.Core.Infrastructure.Networking 
{
    /// <summary>
    /// Levels of network access the device can have
    /// </summary>
    public enum NetworkConnectivityLevel
    {
        /// <summary>
        /// First member, so an unset connectivity level reads as None.
        /// </summary>
        None,
        LocalAccess,
        ConstrainedInternetAccess,
        InternetAccess
    }
}
