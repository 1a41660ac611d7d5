/*
 * Collection ID strings for entity lists; top videos use lowercase "videos".
 */
namespace Shared.Core.Infrastructure.Constants
{
    public static class EntityListCollectionIds
    {
        public const string TopVideosEntityList = "videos";
    }
}
