using Android.App;
using Android.Content;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Navigation;
using Shared.Android.Infrastructure.Notification;

namespace App
{
    /// <summary>
    /// Performs any app-specific initialization needed to enable the app and its configurations.
    /// </summary>
    internal class AppSetup
    {
        #region Constants
        public const string WebHost = "web-portal.example";
        public const string WebPathPrefix = "/azure/";
        public const string AppHost = "azure";
        #endregion
        #region Methods

        public static void RegisterNavigationDefinitions(NavigationRegistry registry)
        { 
        }

        public static void RegisterQueryExecutors(ILocator locator)
        {
        }

        public static void RegisterViewModelFactories(ILocator locator)
        {
        }

        public static void RegisterPushNotifications(Context context)
        {
            // Setup Push Notifications
            var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            NotificationRegistrationService.GetOrCreateChannelId(context, notificationManager, "news");
            NotificationRegistrationService.GetOrCreateChannelId(context, notificationManager, "events");
            NotificationRegistrationService.GetOrCreateChannelId(context, notificationManager, "newsletters");
        }
        #endregion
    }
}
