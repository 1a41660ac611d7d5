/*
 * String constants used as automation identifiers for pages, buttons and other UI elements.
 */
namespace Shared.Core.Infrastructure.Constants
{
    public static class AutomationIds
    {
        /// <summary>
        /// The page values Headlines, Videos and Topics are the same strings as in ComponentIds and
        /// LoggingEventIds, so one string can serve in more than one role.
        /// </summary>
        public const string HeadlinesPage = "Headlines";
        public const string LocalPage = "Local";
        public const string TopicsPage = "Topics";
        public const string VideosPage = "Videos";
        public const string AddTopic = "AddTopic";
        public const string RemoveTopic = "RemoveTopic";
        public const string ExploreListView = "ExploreListView";
        public const string ExploreSection = "ExploreSection";
        public const string ExploreFollowButton = "ExploreFollowButton";
        /// <summary>
        /// Here the value (SetLocation) differs from the constant name; anything looking an element
        /// up by string must use the value.
        /// </summary>
        public const string LocalSetLocationButton = "SetLocation";
        public const string CustomizeMyInterestCommandBarItem = "CustomizeMyInterestCommandBarItem";
        /// <summary>
        /// Several values differ from their names: this one drops the Explore prefix, and below
        /// GrabberArea, Everyday and All stand for longer constant names.
        /// </summary>
        public const string ExploreAddMyInterestCommandBarItem = "AddMyInterestCommandBarItem";
        public const string AutoSuggestFlyout = "AutoSuggestFlyout";
        public const string ExploreMyInterestItemGrabberArea = "GrabberArea";
        public const string Refresh = "Refresh";
        public const string AppWindow = "Everyday";
        public const string LocalFirstPivot = "All";
        public const string BackButton = "BackButton";
        public const string ChangeLocationButton = "ChangeLocationButton";
        public const string ShareButton = "ShareButton";
        public const string SwitchThemeButton = "SwitchThemeButton";
        public const string PlayButton = "PlayButton";
        public const string PauseButton = "PauseButton";
        public const string GalleryButton = "GalleryButton";
    }
}
