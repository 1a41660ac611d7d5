/*
 * Adds a settable query path to a card stream with behaviour.
 */
#nullable enable

using Shared.Core.Infrastructure.Layout;

namespace Plugins.People.Infrastructure.Layout
{
    public interface IPeopleCardStream : ICardStreamWithBehaviour
    {
        string QueryPath { get; set; }
    }
}
