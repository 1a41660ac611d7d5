/*
 * Type name strings for custom cards: topic, service and explore source cards.
 */
namespace Shared.Core.Infrastructure.Constants
{
    public static class CustomCardTypes
    {
        public const string Topic = "Topic";
        public const string Service = "Service";
        public const string ExploreSource = "ExploreSource";
    }
}
