/*
 * A recycler adapter that shows a view model's topic cards. It keeps its own copy of the card list
 * and resyncs that copy on the UI thread whenever the view model's Cards collection changes, then
 * sends a matching insert, remove, move or full-refresh notice. Each view holder it creates is
 * tracked, so that disposing the adapter can unhook the collection event and dispose every holder.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Android.App;
using Android.Views;
using Shared.Android.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.ViewModels.Topics;
using AndroidX.RecyclerView.Widget;

namespace Shared.Android.Views.Topics
{
    public class TopicCardAdapter : RecyclerView.Adapter
    {
        private readonly Activity context;
        private readonly BaseTopicCardsViewModel viewModel;
        /// <summary>
        /// The adapter's own copy of the cards. It is changed only on the UI thread, so the
        /// recycler never sees it change in the middle of a layout.
        /// </summary>
        private readonly List<TopicCardViewModel> cards;

        public TopicCardAdapter(Activity context, BaseTopicCardsViewModel viewModel)
        {
            this.context = context;
            this.viewModel = viewModel;

            ViewHolders = new List<RecyclerView.ViewHolder>();
            cards = new List<TopicCardViewModel>(this.viewModel.Cards);

            this.viewModel.Cards.CollectionChanged += CardsCollectionChanged;
            // Stable ids come from each card's UniqueId, which lets the recycler match items
            // across changes.
            HasStableIds = true;
        }

        /// <summary>
        /// Every holder ever created is kept here until Dispose, not just the ones on screen.
        /// </summary>
        protected IList<RecyclerView.ViewHolder> ViewHolders { get; }

        public virtual bool ShowReorder { get; set; }

        public IReadOnlyList<TopicCardViewModel> Cards => cards;

        public override int ItemCount => cards.Count;

        public override int GetItemViewType(int position)
        {
            // There is only one view type, and its value is the layout id that OnCreateViewHolder
            // inflates.
            return Resource.Layout.cardview_topic;
        }

        public override long GetItemId(int position)
        {
            return cards[position].UniqueId;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is TopicCardViewHolder viewHolder)
            {
                var card = cards[position];
                // Rebinding is skipped when the holder already shows this exact card instance.
                if (card != viewHolder.ViewModel)
                {
                    viewHolder.Clear();
                    viewHolder.Bind(card);
                }
            }
        }

        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            if (holder is TopicCardViewHolder viewHolder)
            {
                viewHolder.Clear();
            }
            base.OnViewRecycled(holder);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The navigation block and ShowReorder are read when the holder is created, so
            // changing them later leaves existing holders unchanged.
            var viewHolder = new TopicCardViewHolder(LayoutInflater.From(parent.Context).Inflate(viewType, parent, false), viewModel.BlockCardNavigation, ShowReorder);
            ViewHolders.Add(viewHolder);

            return viewHolder;
        }

        private void CardsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The new list is copied on the thread that raised the event, and applied later on the
            // UI thread.
            var temp = new List<TopicCardViewModel>(viewModel.Cards);

            context.RunOnUiThreadIfNotDestroyed(() =>
            {
                cards.Clear();
                cards.AddRange(temp);

                // Remove, Add and Move notify only the single starting index the event reports.
                if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    NotifyItemRemoved(e.OldStartingIndex);
                }
                else if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    NotifyItemInserted(e.NewStartingIndex);
                }
                else if (e.Action == NotifyCollectionChangedAction.Move)
                {
                    NotifyItemMoved(e.OldStartingIndex, e.NewStartingIndex);
                }
                else
                {
                    // Replace, Reset and any other action fall back to refreshing the whole list.
                    NotifyDataSetChanged();
                }
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooking the event stops the view model from keeping this adapter alive, and
                // stops callbacks arriving after disposal.
                viewModel.Cards.CollectionChanged -= CardsCollectionChanged;

                foreach (var viewHolder in ViewHolders)
                {
                    viewHolder.Dispose();
                }

                ViewHolders.Clear();
            }

            base.Dispose(disposing);
        }
    }
}
