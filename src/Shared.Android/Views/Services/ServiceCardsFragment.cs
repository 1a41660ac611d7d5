/*
 * Shows the cards of a ServiceCardsViewModel in a RecyclerView, with a spinner driven by the view
 * model's busy context and an ErrorView over its error context. InitializeView finds the views,
 * InitializeViewWithViewModel subscribes to busy changes, and BindFragment creates the error view
 * and adapter as needed and attaches them. OnDestroyView only detaches the adapter and drops the
 * error view, so the adapter outlives a recreated view. OnDestroy unsubscribes and disposes the
 * adapter. The adapter keeps its own copy of the cards and swaps it on the UI thread whenever the
 * view model's collection changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Android.Controls;
using Shared.Android.Controls.RecylerView;
using Shared.Android.Infrastructure.Extensions;
using Shared.Android.Infrastructure.Utilities;
using Shared.Core.ViewModels.Services;

namespace Shared.Android.Views.Services
{
    /// <summary>
    /// The services page of the Explore hub: a card for each service, in the user's order; a tap opens the service.
    /// </summary>
    [Register("android.views.services.ServiceCardsFragment")]
    public class ServiceCardsFragment : BaseFragment<ServiceCardsViewModel>
    {
        private ProgressBar progressBar;
        private RecyclerView cardRecyclerView;
        private ViewGroup container;
        private ErrorView errorView;
        private ServiceCardAdapter adapter;

        protected override int FragmentId => Resource.Layout.fragment_service_cards;

        protected override void InitializeView(View rootView, Bundle savedInstanceState)
        {
            base.InitializeView(rootView, savedInstanceState);

            container = rootView as ViewGroup;

            progressBar = rootView.FindViewById<ProgressBar>(Resource.Id.progressBar);
            progressBar.Setup();

            cardRecyclerView = rootView.FindViewById<RecyclerView>(Resource.Id.cardRecyclerView);
            cardRecyclerView.HasFixedSize = true;
            cardRecyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
        }

        protected override void InitializeViewWithViewModel(Bundle savedInstanceState)
        {
            base.InitializeViewWithViewModel(savedInstanceState);

            // Removing before adding leaves exactly one subscription if this runs again for the
            // same view model, so a busy change is not handled twice. Removing a handler that was
            // never added does nothing.
            ViewModel.BusyContext.PropertyChanged -= BusyContext_PropertyChanged;
            ViewModel.BusyContext.PropertyChanged += BusyContext_PropertyChanged;
        }

        protected override void BindFragment(Bundle savedInstanceState)
        {
            base.BindFragment(savedInstanceState);

            // OnDestroyView disposes and nulls the error view, so a recreated view gets a new one
            // bound to its new container.
            if (errorView == null)
            {
                errorView = new ErrorView(container, ViewModel.ErrorContext);
            }

            // The adapter is kept across OnDestroyView and reused for the next view; only
            // OnDestroy disposes it.
            if (adapter == null)
            {
                adapter = new ServiceCardAdapter(Activity, ViewModel);
            }

            // BindFragment can run again on the same view, and the adapter is attached only when
            // none is set.
            if (cardRecyclerView.GetAdapter() == null)
            {
                cardRecyclerView.SetAdapter(adapter);
            }

            // Catches the spinner up with the current busy state, since changes made while no view
            // existed refreshed nothing.
            progressBar.Refresh(ViewModel.BusyContext.IsBusy);
        }

        public override void OnDestroyView()
        {
            errorView?.Dispose();
            errorView = null;
            // Detaching drops the old RecyclerView's hold on the adapter, which lives on until
            // OnDestroy.
            cardRecyclerView.SetAdapter(null);

            base.OnDestroyView();
        }

        public override void OnDestroy()
        {
            // ViewModel may be null here, for instance when no view model was ever set, and then
            // there is nothing to unsubscribe from.
            if (ViewModel != null)
            {
                ViewModel.BusyContext.PropertyChanged -= BusyContext_PropertyChanged;
            }

            adapter?.Dispose();
            adapter = null;

            base.OnDestroy();
        }

        private void BusyContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Busy changes can be raised on any thread, so the refresh is handed to the activity.
            // Activity is null once the fragment is detached, and then nothing runs.
            Activity?.RunOnUiThreadIfNotDestroyed(() =>
            {
                // View is null after OnDestroyView, when progressBar belongs to a discarded
                // layout.
                if (View != null)
                {
                    progressBar.Refresh(ViewModel.BusyContext.IsBusy);
                }
            });
        }

        private class ServiceCardAdapter : RecyclerView.Adapter
        {
            private readonly Activity context;
            private readonly ServiceCardsViewModel viewModel;
            private readonly List<ServiceCardViewModel> cards;
            private readonly List<RecyclerView.ViewHolder> viewHolders = new List<RecyclerView.ViewHolder>();

            public ServiceCardAdapter(Activity context, ServiceCardsViewModel viewModel)
            {
                this.context = context;
                this.viewModel = viewModel;
                // The adapter reads only this copy, which changes only on the UI thread together
                // with NotifyDataSetChanged, so ItemCount never disagrees with what RecyclerView
                // was last told.
                cards = new List<ServiceCardViewModel>(this.viewModel.Cards);

                // Removed in Dispose. Until then, the view model holds this adapter through the
                // handler.
                this.viewModel.Cards.CollectionChanged += CardsCollectionChanged;
            }

            public override int ItemCount => cards.Count;

            public override int GetItemViewType(int position)
            {
                // The view type is the layout resource itself, so OnCreateViewHolder can inflate
                // it directly. Every row uses this one layout.
                return Resource.Layout.cardview_service;
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var viewHolder = new ServiceCardViewHolder(LayoutInflater.From(parent.Context).Inflate(viewType, parent, false));
                // Every holder ever created is tracked so Dispose can dispose them all, including
                // ones not currently on screen.
                viewHolders.Add(viewHolder);

                return viewHolder;
            }

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                // Rebinding is skipped when the holder already shows this card. Otherwise the
                // previous card is cleared before the new one is bound.
                if (holder is ServiceCardViewHolder viewHolder && cards[position] != viewHolder.ViewModel)
                {
                    viewHolder.Clear();
                    viewHolder.Bind(cards[position]);
                }
            }

            public override void OnViewRecycled(Java.Lang.Object holder)
            {
                (holder as ServiceCardViewHolder)?.Clear();
                base.OnViewRecycled(holder);
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    viewModel.Cards.CollectionChanged -= CardsCollectionChanged;

                    foreach (var viewHolder in viewHolders)
                    {
                        viewHolder.Dispose();
                    }

                    viewHolders.Clear();
                }

                base.Dispose(disposing);
            }

            private void CardsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // The collection is snapshotted on the thread that raised the change. The copy and
                // notification then happen together on the UI thread.
                var temp = new List<ServiceCardViewModel>(viewModel.Cards);

                context.RunOnUiThreadIfNotDestroyed(() =>
                {
                    cards.Clear();
                    cards.AddRange(temp);
                    NotifyDataSetChanged();
                });
            }
        }

        private class ServiceCardViewHolder : BaseCardViewHolder
        {
            private readonly ViewContainer viewContainer;
            private readonly TextView titleTextView;
            private readonly TextView descriptionTextView;
            private readonly GlideImageView imageView;

            public ServiceCardViewHolder(View itemView)
                : base(itemView)
            {
                viewContainer = new ViewContainer(itemView.FindViewById);
                titleTextView = viewContainer.FindViewById<TextView>(Resource.Id.titleTextView);
                descriptionTextView = viewContainer.FindViewById<TextView>(Resource.Id.descriptionTextView);
                imageView = viewContainer.FindViewById<GlideImageView>(Resource.Id.thumbnailImageView);

                // Removed in Dispose, before the view container is disposed.
                ItemView.Click += TriggerCardNavigation;
            }

            public override void Bind(object viewModel)
            {
                base.Bind(viewModel);

                if (viewModel is ServiceCardViewModel card)
                {
                    titleTextView.Text = card.Title;
                    descriptionTextView.Text = card.Description;
                    // A card without an image hides the view and gets a null URL, so a reused
                    // holder cannot keep showing the previous card's image.
                    imageView.Visibility = card.ShowImage ? ViewStates.Visible : ViewStates.Gone;
                    imageView.ImageUrl = card.ShowImage ? card.ImageUrl : null;
                }
            }

            public override void Clear()
            {
                titleTextView.Text = string.Empty;
                descriptionTextView.Text = string.Empty;
                imageView.Cleanup();

                base.Clear();
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    ItemView.Click -= TriggerCardNavigation;
                    // Clear empties the texts and cleans up the image before the view container is
                    // disposed.
                    Clear();
                    viewContainer.Dispose();
                }

                base.Dispose(disposing);
            }
        }
    }
}
