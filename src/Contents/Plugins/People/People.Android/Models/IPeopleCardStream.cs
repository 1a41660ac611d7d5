/*
 * Contract for a paged people stream whose source path is set through QueryPath before loading.
 */
using Shared.Core.Infrastructure.Layout;

using Shared.Core.ViewModels.Content;

namespace Plugins.People.Infrastructure.Layout
{
    public interface IPeopleCardStream : ICardStreamWithBehaviour
    {
        bool ShouldShowHighlight { get; }

        string QueryPath { get; set; }
    }
}
