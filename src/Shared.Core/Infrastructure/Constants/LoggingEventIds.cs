/*
 * Event ID strings for logging, one per feature area or user action.
 */
namespace Shared.Core.Infrastructure.Constants
{
    public static class LoggingEventIds
    {
        public const string Topics = "Topics";
        public const string Headlines = "Headlines";
        public const string Videos = "Videos";
        public const string Interests = "Interests";
        public const string NewsStream = "NewsStream";
        public const string Explore = "Explore";
        public const string AddMyInterest = "AddMyInterest";
        /// <summary>
        /// SetLocal's value is "SetLocation", the same as AutomationIds.LocalSetLocationButton,
        /// rather than the constant name.
        /// </summary>
        public const string SetLocal = "SetLocation";
        public const string CopyLink = "CopyLink";
        public const string DiscoverTopics = "DiscoverTopics";
        public const string OneServiceNavigation = "OneServiceNavigation";
    }
}
