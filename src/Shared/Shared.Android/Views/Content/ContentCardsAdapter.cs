/*
 * Feeds the Cards list to a RecyclerView: the TemplateSelector turns each card into a view type,
 * OnCreateViewHolder inflates that value as a layout resource, and ViewHolderFactory wraps the
 * view in a holder. Navigation raised by card holders is passed on as the adapter's own
 * CardNavigation event. TemplateSelector and ViewHolderFactory must be set before items are laid
 * out, because both are called without a null check.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Shared.Android.Controls.RecylerView;
using Shared.Core.ViewModels.Content;

namespace Shared.Android.Views.Content
{
    /// <summary>
    /// Adapter of the content card list: a card's view type is the layout its template selector picks, and its view
    /// holder is made by the view holder factory from that layout.
    /// </summary>
    public class ContentCardsAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Every holder ever created, so Dispose can unhook and dispose each one; no entry is
        /// removed before then.
        /// </summary>
        private readonly List<RecyclerView.ViewHolder> viewHolders = new List<RecyclerView.ViewHolder>();

        public event EventHandler<CardNavigationEventArgs> CardNavigation;

        public List<IContentCardViewModel> Cards { get; } = new List<IContentCardViewModel>();

        public IContentCardTemplateSelector TemplateSelector { get; set; }

        public IViewHolderFactory ViewHolderFactory { get; set; }

        public override int ItemCount => Cards.Count;

        public override int GetItemViewType(int position)
        {
            return TemplateSelector.GetItemViewType(Cards[position]);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The view type is used as the layout resource id; attachToRoot is false because
            // RecyclerView adds the view itself.
            var cardView = LayoutInflater.From(parent.Context).Inflate(viewType, parent, false);
            var viewHolder = ViewHolderFactory.CreateViewHolder(cardView, viewType);

            if (viewHolder is BaseCardViewHolder cardViewHolder)
            {
                cardViewHolder.CardNavigation += OnCardNavigation;
            }

            viewHolders.Add(viewHolder);

            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is BaseCardViewHolder viewHolder)
            {
                var card = Cards[position];
                // This is a reference comparison: a holder already bound to this same card
                // instance keeps its content, so only a different card is cleared and rebound.
                if (card != viewHolder.ViewModel)
                {
                    viewHolder.Clear();
                    viewHolder.Bind(card);
                }
            }
        }

        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            if (holder is BaseCardViewHolder viewHolder)
            {
                viewHolder.Clear();
            }

            base.OnViewRecycled(holder);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var viewHolder in viewHolders)
                {
                    if (viewHolder is BaseCardViewHolder cardViewHolder)
                    {
                        cardViewHolder.CardNavigation -= OnCardNavigation;
                    }

                    viewHolder.Dispose();
                }

                viewHolders.Clear();
                // This also drops the outside subscribers, so a disposed adapter raises nothing.
                CardNavigation = null;
            }

            base.Dispose(disposing);
        }

        private void OnCardNavigation(object sender, CardNavigationEventArgs e)
        {
            // The sender becomes the adapter, so subscribers can't tell which holder raised the
            // event.
            CardNavigation?.Invoke(this, e);
        }
    }
}
