/*
 * Topic card adapted for the content card grid. It defaults its type to Topic, uses the topic id
 * as the card id and reports no image.
 */
using Shared.Core.Infrastructure.Favorites;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.ViewModels.Topics;

namespace Shared.Core.ViewModels.Content
{
    public class TopicPromoCardViewModel : TopicCardViewModel, IContentCardViewModel
    {
        public TopicPromoCardViewModel(INavigator navigator, IFavoritesManager favoritesManager)
            : base(navigator, favoritesManager)
        {
        }

        public ContentCardType CardType { get; set; } = ContentCardType.Topic;

        public new bool HasImage => false;

        public int RowSpan { get; set; }

        public int ColumnSpan { get; set; }

        public int UnitWidth { get; set; }

        public int UnitHeight { get; set; }

        public bool ShouldShowThumbnail { get; set; }

        public new string CardId => Topic.Id;

        /// <summary>
        /// The follow button shows only for topics the user does not follow, on cards whose size,
        /// computed from the spans, is not 1x1.
        /// </summary>
        public bool ShouldShowFollowButton()
        {
            var size = CardSizeHelpers.GetCardSize(ColumnSpan, RowSpan);

            return !IsUserFollowing && size != CardSizes.Size1x1;
        }
    }
}
