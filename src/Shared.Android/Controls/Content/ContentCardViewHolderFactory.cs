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
                case Resource.Layout.GridItemMultiContentCardLayout:
                case Resource.Layout.GridItemImageContentCardLayout:
                    return new ContentCardViewHolder(cardView, true, true);

                case Resource.Layout.GridItemFeaturedContentCardLayout:
                    return new FeaturedContentCardViewHolder(cardView, true, false);

                case Resource.Layout.GridItemCollectionContentCardLayout:
                    return new CollectionCardViewHolder(cardView, true, false);

                case Resource.Layout.GridItemMessagingCardLayout:
                    return new MessageCardViewHolder(cardView);

                case Resource.Layout.GridItemSponsoredContentCardLayout:
                    return new SponsoredContentCardViewHolder(cardView, true);

                case Resource.Layout.GridItemTopicPromoCardLayout:
                    return new TopicPromoCardViewHolder(cardView, false);

                default:
                    return new ContentCardViewHolder(cardView, false, true);
            }
        }
    }
}
