/*
 * Maps each content card view model to an Android layout resource id, which serves as the item
 * view type. The choice follows the card type, and for regular content it also follows the card's
 * column and row span.
 */
using System;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.ViewModels.Content;

namespace Shared.Android.Views.Content
{
	public class StandardContentCardTemplateSelector : IContentCardTemplateSelector
	{
		StandardCardLayoutType layoutType;
		public StandardContentCardTemplateSelector(CardLayoutStyleInfo info)
		{
			layoutType = info.LayoutType.Create();
		}

		public int GetItemViewType(IContentCardViewModel forItemObject)
		{
			switch(forItemObject.CardType)
			{
				case ContentCardType.RegularContent:
					// Only a span of two columns by two rows gets the 2x2 regular layout. Every
					// other span falls back to the 1x2 layout.
					if (forItemObject.ColumnSpan == 2 && forItemObject.RowSpan == 1)
						return Resource.Layout.card_regular_1x2;
					if (forItemObject.ColumnSpan == 2 && forItemObject.RowSpan == 2)
						return Resource.Layout.card_regular_2x2;
					return Resource.Layout.card_regular_1x2;
				case ContentCardType.SponsoredContent:
					return Resource.Layout.card_sponsored_2x2;
				case ContentCardType.FeaturedContent:
					return Resource.Layout.card_featured_2x2;
				case ContentCardType.Collection:
					return Resource.Layout.card_collection_2x2;
				case ContentCardType.Topic:
					return Resource.Layout.card_topic_2x2;
				case ContentCardType.Message:
					return Resource.Layout.card_message_2x2;
				// Any card type not listed here throws rather than returning a layout id.
				default:
					throw new NotSupportedException("Card Type Not Supported");
			}
		}
	}
}
