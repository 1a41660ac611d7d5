/*
 * Describes a view model that builds card streams and card layouts from style info, extends the
 * layout, refreshes, and raises LayoutUpdated. Its placeholder methods mirror the regular create
 * methods. It also carries busy, error, title and selection state.
 */
using System;
using System.ComponentModel;

using Shared.Core.Infrastructure.Layout;
using Shared.Core.ViewModels.CardLayouts;

namespace Shared.Core.ViewModels.Content 
{
    public interface IContentCardsViewModel 
        : IBaseViewModel
        , INotifyPropertyChanged
        , ICanBeBusy
        , ICanThrowErrors
        , ITitleProvider
        , ISelectableViewModel
    {
        Func<bool> RefreshPagesIfNeeded { get; set; }
        bool ShowPlaceholders { get; set; }
        event EventHandler<CardLayoutUpdatedEventArgs> LayoutUpdated;
        bool CanExtendLayout();
        /// <summary>
        /// Both the regular and the placeholder layout creators need a CardStreams value, such as
        /// one made by the matching streams creator from the same style info.
        /// </summary>
        CardLayout CreateCardLayout(CardStreams streams, CardLayoutStyleInfo info);
        CardStreams CreateCardStreams(CardLayoutStyleInfo info);
        CardLayout CreatePlaceholderCardLayout(CardStreams streams, CardLayoutStyleInfo info);
        CardStreams CreatePlaceholderCardStreams(CardLayoutStyleInfo info);
        System.Threading.Tasks.Task<bool> ExtendLayoutAsync();
        (CardLayoutStyleInfo info, AbstractLayout layout) GetCurrentLayoutState();
        System.Threading.Tasks.Task RefreshAsync(bool usePlaceholders = false, bool forceRefresh = false);
        System.Threading.Tasks.Task TriggerRefreshForLayoutChangeAsync(bool forceRefresh = false);
    }
}
