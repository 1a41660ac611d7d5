namespace Shared.Core.Infrastructure.Constants
{
    /// <summary>
    /// App links the app sends to itself.
    /// </summary>
    public static class NavigationUrlConstants
    {
        /// <summary>
        /// Restarts the app's shell where the user was.
        /// </summary>
        public const string RestartToCurrentLocation = "chrome://application/restart";
    }
}
