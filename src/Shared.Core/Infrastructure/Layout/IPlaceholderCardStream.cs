/*
 * A marker interface joining two card stream interfaces and adding no members.
 */
namespace Shared.Core.Infrastructure.Layout
{
    public interface IPlaceholderCardStream : ICardStreamWithBehaviour, ICardStream
    {
    }
}
