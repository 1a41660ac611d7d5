/*
 * Defines four fixed string identifiers, each equal to its own field name, exposed as static
 * read-only fields.
 */
namespace Shared.Core.Infrastructure.Constants
{
    public static class ViewModelIds
    {
        public static readonly string HeadlinesPanel = "HeadlinesPanel";

        public static readonly string NewsSectionPanel = "NewsSectionPanel";

        public static readonly string TopicsPanel = "TopicsPanel";

        public static readonly string VideosPanel = "VideosPanel";
    }
}
