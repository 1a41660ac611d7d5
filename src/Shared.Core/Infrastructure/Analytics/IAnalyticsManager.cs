using System;
using System.Collections.Generic;

namespace Shared.Core.Infrastructure.Analytics
{
    /// <summary>
    /// Interface AnalyticsManager that exposes APIs to report events to whatever analytics solution we are integrating with.
    /// </summary>
    public interface IAnalyticsManager
    {
        void TrackNavigationEvent(Type viewModelType, object parameters, object sourceObject);

        void TrackRunningLowOnMemoryEvent();

        void TrackRunningInOfflineModeEvent();

        /// <summary>
        /// Passes the full pinned list, not just what changed.
        /// </summary>
        void TrackChangePinnedServicesEvent(List<string> pinnedServices);

        void TrackFollowTopicEvent(string topicName);

        void TrackUnfollowTopicEvent(string topicName);

        void TrackLoadMoreContentEvent(string service);

        void TrackBackgroundUpdater(string status);

        /// <summary>
        /// Takes both the shown message and the exception, so the event records what the user saw
        /// along with its cause.
        /// </summary>
        void TrackDisplayErrorEvent(string errorMessage, Exception exception);
    }
}
