/*
 * Maps a card's layout resource, passed in as the view type, to the view holder class that binds
 * it, together with the thumbnail and highlight flags for that layout. Each listed layout has its
 * own holder type, except the two regular layouts, which share one. Any other layout gets a plain
 * content card with no thumbnail lookup and with a highlight.
 */
using Android.Views;
using Shared.Android.Controls.RecylerView;
using static AndroidX.RecyclerView.Widget.RecyclerView;

namespace Shared.Android.Views.Content
{
    public class ContentCardViewHolderFactory : IViewHolderFactory
    {
        public ViewHolder CreateViewHolder(View cardView, int viewType)
        {
            switch (viewType)
            {
                case Resource.Layout.card_regular_1x2:
                case Resource.Layout.card_regular_2x2:
                    // Both regular layouts use the same holder with thumbnail and highlight
                    // enabled; only the layout decides how they look.
                    return new ContentCardViewHolder(cardView, true, true);

                case Resource.Layout.card_featured_2x2:
                    return new FeaturedContentCardViewHolder(cardView, true, false);

                case Resource.Layout.card_collection_2x2:
                    return new CollectionCardViewHolder(cardView, true, false);

                case Resource.Layout.card_message_2x2:
                    return new MessageCardViewHolder(cardView);

                case Resource.Layout.card_sponsored_2x2:
                    return new SponsoredContentCardViewHolder(cardView, true);

                case Resource.Layout.card_topic_2x2:
                    return new TopicPromoCardViewHolder(cardView, false);

                // Unlisted view types still get a holder instead of failing, built with
                // hasThumbnail false so no thumbnail container is looked up.
                default:
                    return new ContentCardViewHolder(cardView, false, true);
            }
        }
    }
}
