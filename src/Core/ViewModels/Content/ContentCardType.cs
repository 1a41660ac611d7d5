/*
 * Lists kinds of content card; RegularContent comes first, so it is the default value.
 */
namespace Shared.Core.ViewModels.Content
{
    public enum ContentCardType
    {
        RegularContent,
        SponsoredContent,
        FeaturedContent,
        Collection,
        Topic,
        Message,
        WebsiteSearch,
        LatestNewsPlugin
    }
}
