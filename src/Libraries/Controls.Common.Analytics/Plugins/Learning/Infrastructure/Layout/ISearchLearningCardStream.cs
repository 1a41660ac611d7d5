/*
 * Extends a card stream with behaviour with settable search text and a query path string.
 */
#nullable enable

using Shared.Core.Infrastructure.Layout;

namespace Plugins.Learning.Infrastructure.Layout
{
    public interface ISearchLearningCardStream : ICardStreamWithBehaviour
    {
        string SearchText { get; set; }

        string QueryPath { get; set; }
    }
}
