using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Newsletter
{
    /// <summary>
    /// Service that allows creating and managing newsletter subscriptions
    /// </summary>
    public interface INewsletterSubscriptionService
    {
        /// <summary>
        /// Subscribes the user to a newsletter that sends to a particular email address
        /// </summary>
        Task Subscribe(string email);

        /// <summary>
        /// Returns the current subscription email if there is one, null otherwise
        /// </summary>
        /// <remarks>
        /// Returns a cached values and does not make any service calls (which could be slow)
        /// </remarks>
        string GetSubscriptionEmail();
    }
}
