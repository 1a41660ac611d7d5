using System;
using Shared.Core.ViewModels.Content;

namespace Shared.Core.Infrastructure.Layout
{
	/// <summary>
	/// Sets span and unit size on content view models after placement. Every layout type accepts
	/// every card size.
	/// </summary>
	public class StandardCardBehaviour : IPlacementBehaviour
	{
		private StandardCardLayoutType layoutType;

		public CardPlacementInfo GetCardPlacementInfo(AbstractLayout layout, ICard card, int rowIndex, int columnIndex)
		{
			// Each layout type must be handled here. Any other value throws ArgumentException.
			switch (layoutType)
			{
				case StandardCardLayoutType.SingleColumn:
					return GetValidCardSizesMobileTwoColumn(layout, card, rowIndex, columnIndex);

				case StandardCardLayoutType.TwoColumn:
				case StandardCardLayoutType.ThreeColumn:
					return GetValidCardSizesTabletMultiColumn(layout, card, rowIndex, columnIndex);

				default:
					throw new ArgumentException("Unhandled StandardCardLayoutType '" + layoutType.ToString() + "'");
			}
		}

		public void OnCardPlaced(AbstractLayout layout, AbstractCard card)
		{
			switch (layoutType)
			{
				case StandardCardLayoutType.SingleColumn:
					OnCardPlacedMobileTwoColumn(layout, card);
					break;

				case StandardCardLayoutType.TwoColumn:
				case StandardCardLayoutType.ThreeColumn:
					OnCardPlacedTabletMultiColumn(layout, card);
					break;

				default:
					throw new ArgumentException("Unhandled StandardCardLayoutType '" + layoutType.ToString() + "'");
			}
		}

		public void Reset(CardLayoutStyleInfo info)
		{
			this.layoutType = StandardCardLayoutTypeExtensions.Create(info.LayoutType);
		}

		private CardPlacementInfo GetValidCardSizesMobileOneColumn(AbstractLayout layout, ICard card, int rowIndex, int columnIndex)
		{
			return new CardPlacementInfo()
			{
				CardSizes = CardSizes.All
			};
		}

		private CardPlacementInfo GetValidCardSizesMobileTwoColumn(AbstractLayout layout, ICard card, int rowIndex, int columnIndex)
		{
			return new CardPlacementInfo()
			{
				CardSizes = CardSizes.All
			};
		}

		private CardPlacementInfo GetValidCardSizesMobileThreeColumn(AbstractLayout layout, ICard card, int rowIndex, int columnIndex)
		{
			return new CardPlacementInfo()
			{
				CardSizes = CardSizes.All
			};
		}

		private CardPlacementInfo GetValidCardSizesTabletMultiColumn(AbstractLayout layout, ICard card, int rowIndex, int columnIndex)
		{
			return new CardPlacementInfo()
			{
				CardSizes = CardSizes.All
			};
		}

		/// <summary>
		/// Unit sizes by shape: square cards get 420x410, 1-wide-by-2-high cards 210x330, and all
		/// other shapes 420x210.
		/// </summary>
		private void OnCardPlacedMobileTwoColumn(AbstractLayout layout, AbstractCard card)
		{
			var c = card.Card as IContentCardViewModel;

			c.RowSpan = card.Height;
			c.ColumnSpan = card.Width;

			if (card.Width == card.Height)
			{
				c.UnitWidth = 420;
				c.UnitHeight = 410;
			}
			else if (card.Width == 1 && card.Height == 2)
			{
				c.UnitWidth = 210;
				c.UnitHeight = 330;
			}
			else
			{
				c.UnitWidth = 420;
				c.UnitHeight = 210;

				// If this card is a medium sized card, undersized card calculation can be thrown off and this card may have
				// ended up under the thumbnail that we want it to be next to
				if (c.CardType == ContentCardType.RegularContent &&
					card.RowIndex > 0 &&
					card.Width == 2 &&
					card.Height == 1)
				{
					// Only regular 2x1 cards below the first row get here, so RowIndex - 1 is
					// always a valid row.
					AbstractCard cardAboveThis = layout.GetCardAt(card.RowIndex - 1, card.ColumnIndex);

					// Check first of all if the card above this card is the hero (the primary reason this card is no longer
					// next to where we expect it is because of the hero)
					if (cardAboveThis != null && cardAboveThis.Width == 1 && cardAboveThis.Height == 2)
					{
						c.ShouldShowThumbnail = false;
					}
					else
					{
						// If there are a number of m wide/1 high cards stacked on top of this card and none of them have an image,
						// then this card clearly should not show the image because it is misaligned to the m wide/1 high cards
						int minRowIndex = card.RowIndex - 3;

						if (minRowIndex >= 0)
						{
							// The thumbnail is hidden only when all three cards above are 2x1 and
							// show thumbnails. The first card that doesn't match clears the flag.
							bool shouldDisable = true;
							for (int r = card.RowIndex - 1; r >= minRowIndex; r--)
							{
								AbstractCard card1High = layout.GetCardAt(r, 0);
								IContentCardViewModel viewModel = card1High.Card as IContentCardViewModel;

								if (card1High.Width != 2 ||
									card1High.Height != 1 ||
									!viewModel.ShouldShowThumbnail)
								{
									shouldDisable = false;
									break;
								}
							}

							if (shouldDisable)
							{
								c.ShouldShowThumbnail = false;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Units are 210 wide per column, and 230 high per row in a four-column layout or 210
		/// otherwise. For example, a 2x2 card in four columns gets 420x460.
		/// </summary>
		private void OnCardPlacedTabletMultiColumn(AbstractLayout layout, AbstractCard card)
		{
			var viewModel = card.Card as IContentCardViewModel;

			viewModel.RowSpan = card.Height;
			viewModel.ColumnSpan = card.Width;
			viewModel.UnitWidth = card.Width * 210;
			viewModel.UnitHeight = card.Height * (layout.NumColumns == 4 ? 230 : 210);
		}
	}
}
