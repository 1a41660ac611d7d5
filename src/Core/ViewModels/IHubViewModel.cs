/*
 * Holds page view models in a collection that supports ranges, with a settable current page and a
 * PagesUpdated event.
 */
using System.ComponentModel;

using Shared.Core.Infrastructure.Collections;

namespace Shared.Core.ViewModels 
{
    public interface IHubViewModel : IViewModel, INotifyPropertyChanged 
    {
        ObservableCollectionWithRange<IViewModel> Pages { get; }
        IViewModel CurrentPage { get; set; }
        event System.EventHandler PagesUpdated;
    }
}
