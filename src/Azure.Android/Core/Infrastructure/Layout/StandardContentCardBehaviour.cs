/*
 * Chooses which sizes a content card may take from its card type and whether it has an image, and
 * after placement decides whether its thumbnail shows. The thumbnail setting relies on the layout
 * type stored by Reset, so Reset should run before cards are placed.
 */
using Shared.Core.ViewModels.Content;

namespace Shared.Core.Infrastructure.Layout
{
	public class StandardContentCardBehaviour : IPlacementBehaviour
	{
		private StandardCardLayoutType layoutType;

		public CardPlacementInfo GetCardPlacementInfo(AbstractLayout layout, ICard card, int rowIndex, int columnIndex)
		{
			var contentCard = card as ContentCardViewModel;
			if (contentCard != null)
			{
				// WebsiteSearch and LatestNewsPlugin are fixed at 2x2 and Message at 2x1; any
				// other content card may take any size only when it has an image, otherwise 2x1.
				switch (contentCard.CardType)
				{
					case ContentCardType.WebsiteSearch:
					case ContentCardType.LatestNewsPlugin:
						return new CardPlacementInfo()
						{
							CardSizes = CardSizes.Size2x2
						};

					case ContentCardType.Message:
						return new CardPlacementInfo()
						{
							CardSizes = CardSizes.Size2x1
						};

					default:
						if (!contentCard.HasImage)
						{
							return new CardPlacementInfo()
							{
								CardSizes = CardSizes.Size2x1
							};
						}

						return new CardPlacementInfo()
						{
							CardSizes = CardSizes.All
						};
				}
			}

			// Cards that are not ContentCardViewModel are limited to 2x1.
			return new CardPlacementInfo()
			{
				CardSizes = CardSizes.Size2x1
			};
		}

		public void OnCardPlaced(AbstractLayout layout, AbstractCard card)
		{
			var viewModel = card.Card as IContentCardViewModel;
			// If it is an image view model, then it should always show the primary thumbnail
			viewModel.ShouldShowThumbnail = viewModel.HasImage;

			if (viewModel is ContentCardViewModel)
			{
				// A 1x1 ContentCardViewModel hides its thumbnail unless the stored layout type is
				// a mobile layout; every other size keeps the image-based setting.
				if (this.IsSmallCard(layout, card.Width, card.Height))
				{
					viewModel.ShouldShowThumbnail = false;
				}
			}
		}

		public void Reset(CardLayoutStyleInfo info)
		{
			this.layoutType = StandardCardLayoutTypeExtensions.Create(info.LayoutType);
		}

		private bool IsHeroSize(AbstractLayout layout, int width, int height)
		{
			return height == 2 && width == 2;
		}

		private bool IsSmallCard(AbstractLayout layout, int width, int height)
		{
			return height == 1 && width == 1 && !this.layoutType.IsMobileLayout();
		}
	}
}
