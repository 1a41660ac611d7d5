/*
 * Shows a view model's topics as a grid of cards in a RecyclerView, with a progress bar driven by
 * the view model's busy state and an error view tied to its error context. View setup builds the
 * auto-column grid and the card margins from dp constants scaled by screen density. Binding then
 * creates the error view and adapter and attaches the adapter, which requires the recycler from
 * view setup. Visibility, pause and resume changes are passed to the view model, and the destroy
 * callbacks dispose the native views and helpers.
 */
using Android.OS;
using Android.Views;
using Shared.Android.Controls;
using Shared.Android.Controls.RecylerView;
using Shared.Android.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.ViewModels;
using Shared.Core.ViewModels.Topics;

namespace Shared.Android.Views.Topics
{
    public abstract class BaseTopicCardsFragment<TViewModel> : BaseFragment<TViewModel>, ITitleProvider 
        where TViewModel : BaseTopicCardsViewModel
    {
        private const int CardMaginDp = 10;
        /// <summary>
        /// Upper card width in dp. It is converted to pixels before reaching the layout manager, so
        /// 500 dp at density 2.0 becomes 1000 px.
        /// </summary>
        private const int MaxCardWidthDp = 500;
        private const int MinColumns = 1;

        private global::Android.Widget.ProgressBar progressBar;
        private ErrorView errorView;
        private CardMarginDecorator cardDecorator;
        private global::Android.Widget.FrameLayout container;

        /// <summary>
        /// Subclasses override this to stop card taps from navigating. It is copied to the view
        /// model once, so a later change here does not reach it.
        /// </summary>
        protected virtual bool BlockNavigation { get; set; }

        public string Title => ViewModel.Title;
        public string Description => ViewModel.Description;

        protected AndroidX.RecyclerView.Widget.RecyclerView CardRecyclerView
        {
            get;
            private set;
        }

        protected TopicCardAdapter TopicsCardAdapter
        {
            get;
            private set;
        }

        protected AutoColumnGridLayoutManager AutoColumnGridLayoutManager
        {
            get;
            private set;
        }

        protected override int FragmentId => Resource.Layout.fragment_topic_cards;

        protected override void InitializeView(View rootView, Bundle savedInstanceState)
        {
            base.InitializeView(rootView, savedInstanceState);

            // If the layout root is not a FrameLayout, container is null, and that null is what
            // the error view receives.
            container = rootView as global::Android.Widget.FrameLayout;

            progressBar = rootView.FindViewById<global::Android.Widget.ProgressBar>(Resource.Id.progressBar);
            progressBar.Setup();

            CardRecyclerView = rootView.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.cardRecyclerView);
            CardRecyclerView.HasFixedSize = true;

            var maxCardWidth = (int)(MaxCardWidthDp * Resources.DisplayMetrics.Density);
            AutoColumnGridLayoutManager = new AutoColumnGridLayoutManager(Activity, maxCardWidth, 0, MinColumns);
            CardRecyclerView.SetLayoutManager(AutoColumnGridLayoutManager);

            // Smallest margin around each card in pixels, for example 10 dp at density 3.0 gives
            // 30 px.
            var minMargin = (int)(CardMaginDp * Resources.DisplayMetrics.Density);
            cardDecorator = new CardMarginDecorator(minMargin);
            CardRecyclerView.AddItemDecoration(cardDecorator);
        }

        protected override void InitializeViewWithViewModel(Bundle savedInstanceState)
        {
            base.InitializeViewWithViewModel(savedInstanceState);

            ViewModel.BlockCardNavigation = BlockNavigation;
        }

        protected override void BindFragment(Bundle savedInstanceState)
        {
            base.BindFragment(savedInstanceState);

            // The null checks let binding run again without building a second error view or
            // adapter. The error view is cleared in OnDestroyView, so a recreated view gets a
            // fresh one.
            if (errorView == null)
            {
                errorView = new ErrorView(container, ViewModel.ErrorContext);
            }

            if (TopicsCardAdapter == null)
            {
                TopicsCardAdapter = CreateAdapter();
            }

            // The adapter is attached only when the recycler has none, so rebinding does not
            // replace the adapter and reload the cards.
            if (CardRecyclerView.GetAdapter() == null)
            {
                CardRecyclerView.SetAdapter(TopicsCardAdapter);
            }

            RefreshVisibility();
        }

        public override void OnHiddenChanged(bool hidden)
        {
            if (hidden)
            {
                // Hiding a fragment does not trigger OnPause, so the view model is paused and
                // resumed here as well.
                ViewModel?.OnPause();
            }
            else
            {
                ViewModel?.OnResume();
            }
            base.OnHiddenChanged(hidden);
        }

        public override void OnResume()
        {
            ViewModel?.OnResume();
            base.OnResume();
        }

        public override void OnPause()
        {
            ViewModel?.OnPause();
            base.OnPause();
        }

        /// <summary>
        /// Override this to supply another adapter. Because the result is kept until OnDestroy, it
        /// is called at most once per fragment instance.
        /// </summary>
        protected virtual TopicCardAdapter CreateAdapter()
        {
            return new TopicCardAdapter(Activity, ViewModel);
        }

        public override void OnDestroyView()
        {
            errorView?.Dispose();
            errorView = null;
            base.OnDestroyView();
        }

        public override void OnDestroy()
        {
            progressBar?.Dispose();

            if (CardRecyclerView != null)
            {
                // The adapter is detached first so the recycler no longer refers to it when both
                // wrappers are disposed.
                CardRecyclerView.SetAdapter(null);
                CardRecyclerView.Dispose();
            }
            
            AutoColumnGridLayoutManager?.Dispose();
            cardDecorator?.Dispose();

            TopicsCardAdapter?.Dispose();
            TopicsCardAdapter = null;
            base.OnDestroy();
        }

        protected void RefreshVisibility()
        {
            // Subclasses can call this after the busy state changes to keep the spinner in step.
            progressBar.Refresh(ViewModel.BusyContext.IsBusy);
        }
    }
}
