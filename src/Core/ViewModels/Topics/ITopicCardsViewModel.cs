using System.ComponentModel;

using Shared.Core.Infrastructure.Collections;

namespace Shared.Core.ViewModels.Topics 
{
    public interface ITopicCardsViewModel : 
        IBaseViewModel,
        INotifyPropertyChanged,
        ICanBeBusy,
        ICanThrowErrors
    {
        /// <summary>
        /// Settable, so a host view can switch card navigation off and on at runtime.
        /// </summary>
        bool BlockCardNavigation { get; set; }
        ObservableCollectionWithRange<TopicCardViewModel> Cards { get; }

        /// <summary>
        /// Should the cards log impression events?
        /// </summary>
        bool ShouldLogImpressions { get; set; }

        /// <summary>
        /// Can be empty string
        /// </summary>
        string Title { get; }

        void OnResume();
        void OnPause();
    }
}
