/*
 * Configuration key strings; where a constant name ends in ConfigKey or Key, the value leaves the
 * suffix off, e.g. ExcludedTopicsKey is "ExcludedTopics".
 */
namespace Shared.Core.Infrastructure.Constants
{
    public static class Configuration
    {
        public const string VideoClusterItemCountConfigKey = "VideoClusterItemCount";
        public const string TopicsGettingStartedImageUrl = "TopicsGettingStartedImageUrl";
        public const string ExcludedTopicsKey = "ExcludedTopics";
        public const string MaxHeadlineItemCount = "MaxHeadlineItemCount";
        public const string MaxNewsStreamItemCount = "MaxNewsStreamItemCount";
    }
}
