/*
 * Declares a card stream with behaviour that also carries a settable query path.
 */
#nullable enable

using Shared.Core.Infrastructure.Layout;


namespace Plugins.Events.Infrastructure.Layout
{
    public interface IFutureEventCardStream : ICardStreamWithBehaviour
    {
        string QueryPath { get; set; }
    }
}
