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
                case Resource.Layout.standard_2x1_content_card_layout:
                case Resource.Layout.standard_2x2_content_card_layout:
                    return new ContentCardViewHolder(cardView, true, true);

                case Resource.Layout.featured_2x2_content_card_layout:
                    return new FeaturedContentCardViewHolder(cardView, true, false);

                case Resource.Layout.thumbnail_2x2_collection_card_layout:
                    return new CollectionCardViewHolder(cardView, true, false);

                case Resource.Layout.message_2x1_card_layout:
                    return new MessageCardViewHolder(cardView);

                case Resource.Layout.sponsored_2x2_content_card_layout:
                    return new SponsoredContentCardViewHolder(cardView, true);

                case Resource.Layout.topic_2x1_card_layout:
                    return new TopicPromoCardViewHolder(cardView, false);

                default:
                    return new ContentCardViewHolder(cardView, false, true);
            }
        }
    }
}
