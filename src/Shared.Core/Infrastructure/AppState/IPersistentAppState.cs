/*
 * State for first launch, welcome completion and remote notification registration; the two outcome
 * flags have only getters, while the device token and error string can be set.
 */
namespace Shared.Core.Infrastructure.AppState
{
    public interface IPersistentAppState
    {
        bool IsPreviouslyLaunched { get; set; }

        bool IsWelcomeCompleted { get; set; }

        bool IsRegisteredForRemoteNotificationsSuccessfully { get; }

        string RemoteNotificationDeviceToken { get; set; }

        bool FailedToRegisterForRemoteNotifications { get; }

        string RemoteNotificationRegistrationError { get; set; }
    }
}
