/*
 * View template name strings; every value ends in Template, even where the constant name does not.
 */
namespace Shared.Core.Infrastructure.Constants
{
    public static class ViewIds
    {
        /// <summary>
        /// NewsClusterSectionPanel maps to a Template name, not a Panel one.
        /// </summary>
        public const string NewsClusterSectionPanel = "NewsClusterSectionTemplate";
        public const string EntityClusterWithGettingStarted = "EntityClusterWithGettingStartedTemplate";
        public const string ExploreTemplate = "ExploreTemplate";
        public const string FullPageGettingStarted = "FullPageGettingStartedTemplate";
        public const string HeadlinesWithInterest = "HeadlinesWithInterestTemplate";
        /// <summary>
        /// The customize constants come in pairs, a default and a single-column variant, and their
        /// values use the WithReorder naming.
        /// </summary>
        public const string MyInterestCustomizeTemplate = "MyInterestsWithReorderTemplate";
        public const string LiveCoverageTemplate = "LiveCoverageTemplate";
        public const string MyInterestCustomizeSingleColumnTemplate = "MyInterestsWithReorderSingleColumnTemplate";
        public const string MySourcesCustomizeTemplate = "MySourcesWithReorderTemplate";
        public const string MySourcesCustomizeSingleColumnTemplate = "MySourcesWithReorderSingleColumnTemplate";
    }
}
