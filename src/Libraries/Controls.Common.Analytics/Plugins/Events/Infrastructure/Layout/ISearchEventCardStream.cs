/*
 * Adds settable search text and a query path to a card stream with behaviour.
 */
#nullable enable

using Shared.Core.Infrastructure.Layout;

namespace Plugins.Events.Infrastructure.Layout
{
    public interface ISearchEventCardStream : ICardStreamWithBehaviour
    {
        string SearchText { get; set; }

        string QueryPath { get; set; }
    }
}
