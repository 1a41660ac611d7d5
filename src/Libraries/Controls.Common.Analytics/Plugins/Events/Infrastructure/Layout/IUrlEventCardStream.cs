/*
 * Adds a settable URL string to a card stream with behaviour.
 */
#nullable enable

using Shared.Core.Infrastructure.Layout;

namespace Plugins.Events.Infrastructure.Layout
{
    public interface IUrlEventCardStream : ICardStreamWithBehaviour
    {
        string Url { get; set; }
    }
}
