/*
 * Sends app usage events to two analytics back ends: Firebase Analytics, as a snake_case event
 * name with a Bundle of parameters, and App Center Analytics, as a readable event name with
 * optional string properties. Each Track method builds both payloads on its own from its
 * arguments, with no state shared between calls. The Firebase instance is fetched once in the
 * constructor. The services manager is used only to map a navigated view-model type to a service
 * entry. Background-updater and display-error events go to App Center only.
 */
using Android.Content;
using Android.OS;
using Firebase.Analytics;
using Microsoft.AppCenter.Analytics;
using Shared.Android.Infrastructure.Memory;
using Shared.Core.Infrastructure.Analytics;
using Shared.Core.Infrastructure.Memory;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.Services;
using Shared.Core.Models;
using Shared.Core.ViewModels;
using Shared.Core.ViewModels.Content;
using System;
using System.Collections.Generic;

namespace Shared.Android.Infrastructure.Analytics
{
    public class AndroidAnalyticsManager : IAnalyticsManager
    {
        /// <summary>
        /// Read only by TrackNavigationEvent, where it decides whether a navigation counts as
        /// opening a service.
        /// </summary>
        private readonly IServicesManager servicesManager;
        FirebaseAnalytics firebaseAnalytics;

        public AndroidAnalyticsManager(Context context, IServicesManager servicesManager)
        {
            // Fetched once from the context and reused by every Track method for the life of this
            // object.
            firebaseAnalytics = FirebaseAnalytics.GetInstance(context);
            this.servicesManager = servicesManager;
        }

        public void TrackRunningLowOnMemoryEvent()
        {
            var memoryStat = AndroidMemoryUtilities.Instance.GetAllMemoryStats();
            // Flattens the memory stats into one "Name: value, " string, for example "FreeMemory:
            // 120, TotalMemory: 512, ..." ending with the GCTotalMemory pair and no trailing
            // comma.
            string output = string.Format("{0}: {1}, ", nameof(memoryStat.FreeMemory), memoryStat.FreeMemory) +
                            string.Format("{0}: {1}, ", nameof(memoryStat.TotalMemory), memoryStat.TotalMemory) +
                            string.Format("{0}: {1}, ", nameof(memoryStat.UsedMemory), memoryStat.UsedMemory) +
                            string.Format("{0}: {1},  ", nameof(memoryStat.MaxHeapSize), memoryStat.MaxHeapSize) +
                            string.Format("{0}: {1}, ", nameof(memoryStat.HeapUsage), memoryStat.HeapUsage) +
                            string.Format("{0}: {1}, ", nameof(memoryStat.Usage), memoryStat.Usage) +
                            string.Format("{0}: {1}", nameof(memoryStat.GCTotalMemory), memoryStat.GCTotalMemory);

            Bundle bundle = new Bundle();
            // The whole stats string is sent as a single parameter rather than as one parameter
            // per figure.
            bundle.PutString("memory_stats", output);
            firebaseAnalytics.LogEvent("running_low_on_memory", bundle);
            // App Center gets the same text under the "Memory stats" property.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Device running low on memory", new Dictionary<string, string>() { { "Memory stats", output } });
        }

        public void TrackNavigationEvent(Type viewModelType, object parameters, object sourceObject)
        {
            // The service lookup is checked first, so any view-model type that maps to a service
            // is logged as "open_service" and never reaches the web-content branch.
            var service = servicesManager.GetService(viewModelType);
            if (service != null)
            {
                Bundle bundle = new Bundle();
                bundle.PutString("service", service.Name);
                firebaseAnalytics.LogEvent("open_service", bundle);
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Open " + service.Name + " service");
            }
            else if (viewModelType == typeof(WebContentViewModel) && parameters != null)
            {
                // Any other parameter type makes this cast yield null, and then no event is logged
                // at all.
                var webContentParameters = parameters as WebContentNavigationParameters;
                if (webContentParameters != null)
                {
                    Bundle bundle = new Bundle();
                    bundle.PutString("url", webContentParameters.OriginalUrl);
                    // Stays empty unless the source is a content card, so the App Center name is
                    // either "Open content" or, for example, "Open content in News".
                    string sourceService = string.Empty;
                    if (sourceObject != null)
                    {
                        // A source that is not a ContentCardViewModel still logs the event, but
                        // with only the url parameter and no service.
                        var item = sourceObject as ContentCardViewModel;
                        if (item != null)
                        {
                            bundle.PutString("service", item.Content.ServiceName);
                            sourceService = " in " + item.Content.ServiceName;
                        }
                    }

                    firebaseAnalytics.LogEvent("open_content", bundle);
                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Open content" + sourceService, new Dictionary<string, string>() { { "URL", webContentParameters.OriginalUrl } });
                }
            }
        }

        public void TrackRunningInOfflineModeEvent()
        {
        }

        public void TrackChangePinnedServicesEvent(List<string> pinnedServices)
        {
            // Only a list of exactly three entries is logged; lists with any other count are
            // dropped silently.
            if (pinnedServices.Count == 3)
            {
                Bundle bundle = new Bundle();
                // The ordinal keys record list order, so index 0 is reported as the first pinned
                // slot.
                bundle.PutString("1st_service", pinnedServices[0]);
                bundle.PutString("2nd_service", pinnedServices[1]);
                bundle.PutString("3rd_service", pinnedServices[2]);
                firebaseAnalytics.LogEvent("change_pinned_services", bundle);
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Change pinned services", new Dictionary<string, string>() { { "First service", pinnedServices[0] }, { "Second service", pinnedServices[1] }, { "Third service", pinnedServices[2] } });
            }
        }

        public void TrackFollowTopicEvent(string topicName)
        {
            Bundle bundle = new Bundle();
            // Follow and unfollow share this parameter key and differ only in the Firebase event
            // name.
            bundle.PutString("favorite_topic", topicName);
            firebaseAnalytics.LogEvent("add_favorite_topic", bundle);
            // The topic name is part of the App Center event name, so each topic shows up as its
            // own event name there.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Add " + topicName + " to favorite topics");
        }

        public void TrackUnfollowTopicEvent(string topicName)
        {
            Bundle bundle = new Bundle();
            bundle.PutString("favorite_topic", topicName);
            firebaseAnalytics.LogEvent("remove_favorite_topic", bundle);
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Remove " + topicName + " from favorite topics");
        }

        public void TrackLoadMoreContentEvent(string service)
        {
            Bundle bundle = new Bundle();
            bundle.PutString("service", service);
            firebaseAnalytics.LogEvent("load_more_content", bundle);
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Load more content for " + service);
        }

        public void TrackBackgroundUpdater(string status)
        {
            // The status is appended to the text, so a status of "started" gives "Background
            // Updater is running started.".
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Background Updater is running " + status + ".");
        }

        public void TrackDisplayErrorEvent(string errorMessage, Exception exception)
        {
            // Sends the message and the exception's stack trace as properties; nothing is sent to
            // Firebase for this event.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Display error", new Dictionary<string, string>() { { "Message", errorMessage }, { "StackTrace", exception.StackTrace } });
        }
    }
}
