/*
 * A stream factory that also carries behaviour factories, matching the layout text's Behaviours
 * lists.
 */
namespace Shared.Core.Infrastructure.Layout
{
    public interface ICardStreamWithBehavioursFactory : ICardStreamFactory
    {
        IPlacementBehaviourFactory[] Behaviours { get; set; }
    }
}
