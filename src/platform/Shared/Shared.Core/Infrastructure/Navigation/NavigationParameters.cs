namespace Shared.Core.Infrastructure.Navigation
{
    /// <summary>
    /// Base class for all parameters that get passed through the navigation stack
    /// </summary>
    public abstract class NavigationParameters
    {
        /// <summary>
        /// The navigator extensions copy their referrer argument into Referrer on the parameters
        /// they build.
        /// </summary>
        public const string ReferrerKey = "Referrer";

        public string Referrer { get; set; }
    }
}
