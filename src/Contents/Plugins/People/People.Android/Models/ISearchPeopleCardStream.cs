/*
 * Contract for a people stream that filters results loaded from QueryPath on the device by
 * SearchText.
 */
using Shared.Core.Infrastructure.Layout;
using Shared.Core.ViewModels.Content;

namespace Plugins.People.Infrastructure.Layout
{
    public interface ISearchPeopleCardStream : ICardStreamWithBehaviour
    {
        string SearchText { get; set; }
        string QueryPath { get; set; }
    }
}
