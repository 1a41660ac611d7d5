/*
 * A card stream with a placement behaviour that can be set.
 */
namespace Shared.Core.Infrastructure.Layout
{
    public interface ICardStreamWithBehaviour : ICardStream
    {
        IPlacementBehaviour Behaviour { get; set; }
    }
}
