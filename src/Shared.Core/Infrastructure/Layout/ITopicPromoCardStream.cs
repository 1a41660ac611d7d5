/*
 * A topic promo card stream with a behaviour and a topic ID to exclude.
 */
namespace Shared.Core.Infrastructure.Layout
{
    public interface ITopicPromoCardStream : ICardStreamWithBehaviour, ICardStream
    {
        string ExcludeTopicId { get; set; }
    }
}
