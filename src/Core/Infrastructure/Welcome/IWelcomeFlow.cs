using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Welcome 
{
    /// <summary>
    /// HasNotificationPermissions is tri-state. Check for null before reading the bool, since null
    /// is distinct from false.
    /// </summary>
    public interface IWelcomeFlow
    {
        /// <summary>
        /// The first step of the flow
        /// </summary>
        WelcomeStep FirstStep { get; }
        
        /// <summary>
        /// Returns TRUE if the user has completed the welcome flow before, false otherwise
        /// </summary>
        bool IsComplete { get; }

        /// <summary>
        /// Whether notification permissions have been set
        /// </summary>
        /// <returns>
        /// NULL means notification's aren't supported or haven't been presented with permissions
        /// FALSE means notification's haven't been setup
        /// TRUE means push notification permissions are enabled
        /// </returns>
        bool? HasNotificationPermissions();

        /// <summary>
        /// Marks the user as notified
        /// </summary>
        Task MarkCompleteAsync();
    }
}
