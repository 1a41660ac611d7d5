/*
 * Adds a settable query path to a card stream with behaviour.
 */
#nullable enable

using Shared.Core.Infrastructure.Layout;

namespace Plugins.Events.Infrastructure.Layout
{
    public interface IPastEventCardStream : ICardStreamWithBehaviour
    {
        string QueryPath { get; set; }
    }
}
