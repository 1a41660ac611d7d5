/*
 * Describes a view model that holds service card view models in a collection that supports ranges.
 * It also has a title, OnResume and OnPause hooks, and busy and error contexts.
 */
using System.ComponentModel;

using Shared.Core.Infrastructure.Collections;

namespace Shared.Core.ViewModels.Services 
{
    public interface IServiceCardsViewModel
        : IBaseViewModel
        , INotifyPropertyChanged
        , ICanBeBusy
        , ICanThrowErrors 
    {
        ObservableCollectionWithRange<ServiceCardViewModel> Cards { get; }
        string Title { get; }

        void OnResume();
        void OnPause();
    }
}
