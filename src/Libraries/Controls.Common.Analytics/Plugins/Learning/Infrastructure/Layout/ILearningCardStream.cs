/*
 * Adds a settable query path to a card stream with behaviour.
 */
#nullable enable

using Shared.Core.Infrastructure.Layout;

namespace Plugins.Learning.Infrastructure.Layout
{
    public interface ILearningCardStream : ICardStreamWithBehaviour
    {
        string QueryPath { get; set; }
    }
}
