/*
 * Contract for a people stream loaded from one URL, which Init must supply before loading.
 */
using Shared.Core.Infrastructure.Layout;

using Shared.Core.ViewModels.Content;

namespace Plugins.People.Infrastructure.Layout
{
    public interface IUrlPeopleCardStream : ICardStreamWithBehaviour
    {
        string Url { get; }

        bool ShouldShowHighlight { get; }

        void Init(string url);
    }
}
