/*
 * Adds a settable URL string to a card stream with behaviour.
 */
#nullable enable

using Shared.Core.Infrastructure.Layout;

namespace Plugins.Learning.Infrastructure.Layout
{
    public interface IUrlLearningCardStream : ICardStreamWithBehaviour
    {
        string Url { get; set; }
    }
}
