/*
 * Component identifier strings; the values match the page automation and logging IDs.
 */
namespace Shared.Core.Infrastructure.Constants
{
    public static class ComponentIds
    {
        public const string Headlines = "Headlines";
        public const string Videos = "Videos";
        public const string Topics = "Topics";
    }
}
