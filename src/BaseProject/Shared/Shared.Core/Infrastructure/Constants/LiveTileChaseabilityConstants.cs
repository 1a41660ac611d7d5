/*
 * Holds two string key names, contentId and pageId, as shared constants.
 */
namespace Shared.Core.Infrastructure.Constants
{
    public class LiveTileChaseabilityConstants
    {
        public const string ContentId = "contentId";

        public const string PageId = "pageId";
    }
}
