/*
 * Extends a card stream with behaviour by taking its URL through Init, not a settable property.
 */
#nullable enable

using Shared.Core.Infrastructure.Layout;

namespace Plugins.People.Infrastructure.Layout
{
    public interface IUrlPeopleCardStream : ICardStreamWithBehaviour
    {
        void Init(string url);
    }
}
