/*
 * Offers promo cards only those sizes from a layout-dependent starting set that actually fit at
 * the requested cell, and changes nothing after placement. Reset must set a handled layout type
 * first, since the starting set throws for any other value.
 */
using System;

namespace Shared.Core.Infrastructure.Layout
{
	public class StandardPromoCardBehaviour : IPlacementBehaviour
	{
		private StandardCardLayoutType layoutType;

		public CardPlacementInfo GetCardPlacementInfo(AbstractLayout layout, ICard card, int rowIndex, int columnIndex)
		{
			// Placements to evaluate
			CardSizes initialSizes = GetInitialCardSizes();

			// New placements
			CardSizes validSizes = CardSizes.None;

			// Each single size flag is checked with CanPlaceCard at the given row and column; for
			// example, with the 2x1 starting set, a cell where 2x1 does not fit gives
			// CardSizes.None.
			foreach (var unique in initialSizes.GetUniqueSizes())
			{
				unique.GetSize(out int width, out int height);
				if (layout.CanPlaceCard(rowIndex, columnIndex, width, height))
				{
					validSizes |= unique;
				}
			}

			return new CardPlacementInfo()
			{
				CardSizes = validSizes
			};
		}

		public void OnCardPlaced(AbstractLayout layout, AbstractCard card)
		{
		}

		public void Reset(CardLayoutStyleInfo info)
		{
			this.layoutType = StandardCardLayoutTypeExtensions.Create(info.LayoutType);
		}

		private CardSizes GetInitialCardSizes()
		{
			// All three handled layout types start from 2x1 only; any other value throws.
			switch (layoutType)
			{
				case StandardCardLayoutType.SingleColumn:
					return CardSizes.Size2x1;

				case StandardCardLayoutType.TwoColumn:
				case StandardCardLayoutType.ThreeColumn:
					return CardSizes.Size2x1;

				default:
					throw new Exception($"Unknown StandardCardLayoutType with value {layoutType}");
			}
		}
	}
}
