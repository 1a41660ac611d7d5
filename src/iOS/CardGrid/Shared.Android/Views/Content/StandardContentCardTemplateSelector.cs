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
					if (forItemObject.ColumnSpan == 2 && forItemObject.RowSpan == 1)
						return Resource.Layout.standard_2x1_content_card_layout;
					if (forItemObject.ColumnSpan == 2 && forItemObject.RowSpan == 2)
						return Resource.Layout.standard_2x2_content_card_layout;
					return Resource.Layout.standard_2x1_content_card_layout;
				case ContentCardType.SponsoredContent:
					return Resource.Layout.sponsored_2x2_content_card_layout;
				case ContentCardType.FeaturedContent:
					return Resource.Layout.featured_2x2_content_card_layout;
				case ContentCardType.Collection:
					return Resource.Layout.thumbnail_2x2_collection_card_layout;
				case ContentCardType.Topic:
					return Resource.Layout.topic_2x1_card_layout;
				case ContentCardType.Message:
					return Resource.Layout.message_2x1_card_layout;
				default:
					throw new NotSupportedException("Card Type Not Supported");
			}
		}
	}
}
