using Android.App;
using Android.Content;
using Android.OS;
using Firebase.Messaging;
using Java.Lang;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Logging;
using Exception = System.Exception;
using String = System.String;

namespace Shared.Android.Infrastructure.Notification
{
    /// <summary>
    /// Channel ids take the form "&lt;package&gt;" or "&lt;package&gt;-&lt;service&gt;".
    /// GetOrCreateChannelId and GetChannelId must build them the same way, or lookups will miss
    /// channels that were created.
    /// </summary>
    public class NotificationRegistrationService
    {
        /// <summary>
        /// Always tries to create a notification channel even if it already exists.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="notificationManager"></param>
        /// <param name="service"></param>
        /// <returns>ChannelId : Unique Id for notification channel creation. Null if notification channel is not supported or creation not succeeded</returns>
        public static String GetOrCreateChannelId(Context context, NotificationManager notificationManager, String service)
        {
            // NotificationChannel was introduced in Android Oreo (8.0) Api level 26
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                // Any exception, including one from the topic subscription after the channel was
                // created, is logged and turned into a null return.
                try
                {
                    if (notificationManager != null)
                    {
                        // An empty or null service maps to the bare package name. For example,
                        // service "news" gives "<package>-news".
                        var channelId = String.IsNullOrEmpty(service) ? context.PackageName : $"{context.PackageName}-{service}";

                        //Get the existing channel else create a new one
                        var notificationChannel = notificationManager.GetNotificationChannel(channelId);

                        // Importance applies only when the channel is created. Android keeps an
                        // existing channel's importance and user settings.
                        var importance = NotificationImportance.Default;
                        if (notificationChannel == null)
                        {
                            // The fallback "Others" is used when no IStrings is registered or the
                            // key "<service>_service_notification_channel_name" has no value.
                            var name = Locator.Instance.Resolve<IStrings>()?.GetString($"{service}_service_notification_channel_name") ?? "Others";
                            notificationChannel = new NotificationChannel(channelId, name, importance);
                            notificationChannel.EnableVibration(true);

                            notificationManager.CreateNotificationChannel(notificationChannel);
                        }

                        // This runs on every call, whether the channel was found or created.
                        FirebaseMessaging.Instance.SubscribeToTopic(service);

                        return channelId;
                    }
                    else
                    {
                        Logger.Instance?.LogMessage(nameof(NotificationRegistrationService), LoggingLevel.Error, $"Notification Manager is not available to create the notification channel");
                        return null;
                    }
                }
                catch (Exception e)
                {
                    Logger.Instance?.LogMessage(nameof(NotificationRegistrationService), LoggingLevel.Error, e);
                    return null;
                }
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Return the notification channel id for the specified service.
        /// Return null if channel is not supported or it doesn't exist
        /// </summary>
        /// <param name="context"></param>
        /// <param name="notificationManager"></param>
        /// <param name="service"></param>
        /// <returns>ChannelId : Unique Id for notification channel creation. Null if notification channel is not supported or it does not exist</returns>
        public static String GetChannelId(Context context, NotificationManager notificationManager, String service)
        {
            // NotificationChannel was introduced in Android Oreo (8.0) Api level 26
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                try
                {
                    if (notificationManager != null)
                    {
                        // Uses the same id scheme as GetOrCreateChannelId. This method neither
                        // creates a channel nor subscribes to a topic.
                        var channelId = String.IsNullOrEmpty(service) ? context.PackageName : $"{context.PackageName}-{service}";

                        //Get the existing channel else return null
                        var notificationChannel = notificationManager.GetNotificationChannel(channelId);

                        // A channel the user or app deleted is reported as null, not as its id.
                        return notificationChannel == null ? null : channelId;
                    }
                    else
                    {
                        Logger.Instance?.LogMessage(nameof(NotificationRegistrationService), LoggingLevel.Error, $"Notification Manager is not available to create the notification channel");
                        return null;
                    }
                }
                catch (Exception e)
                {
                    Logger.Instance?.LogMessage(nameof(NotificationRegistrationService), LoggingLevel.Error, e);
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
    }
}
