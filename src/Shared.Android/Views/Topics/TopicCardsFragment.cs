/*
 * Shows the topic cards and runs RefreshVisibility each time the view model's busy context raises
 * PropertyChanged, so the spinner follows loading. The handler is attached when the view model is
 * bound and detached in OnDestroy. Each change is posted to the UI thread and dropped once the
 * view is gone.
 */
using System.ComponentModel;
using Android.OS;
using Android.Runtime;
using Shared.Android.Infrastructure.Extensions;
using Shared.Core.ViewModels.Topics;

namespace Shared.Android.Views.Topics
{
    /// <summary>
    /// The topics page: every topic as a card to follow or open; the spinner shows while topics load.
    /// </summary>
    [Register("android.views.topics.TopicCardsFragment")]
    public class TopicCardsFragment : BaseTopicCardsFragment<TopicCardsViewModel>
    {
        protected override void InitializeViewWithViewModel(Bundle savedInstanceState)
        {
            base.InitializeViewWithViewModel(savedInstanceState);

            // Removing before adding leaves a single subscription if this runs again for the same
            // view model.
            ViewModel.BusyContext.PropertyChanged -= BusyContext_PropertyChanged;
            ViewModel.BusyContext.PropertyChanged += BusyContext_PropertyChanged;
        }

        public override void OnDestroy()
        {
            // ViewModel can be null when the fragment is destroyed before one was bound.
            if (ViewModel != null)
            {
                ViewModel.BusyContext.PropertyChanged -= BusyContext_PropertyChanged;
            }

            base.OnDestroy();
        }

        private void BusyContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Activity?.RunOnUiThreadIfNotDestroyed(() =>
            {
                // View is null once the fragment's view is destroyed, so a late change has nothing
                // to refresh.
                if (View != null)
                {
                    RefreshVisibility();
                }
            });
        }
    }
}
