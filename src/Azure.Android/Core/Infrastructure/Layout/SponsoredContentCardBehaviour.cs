namespace Shared.Core.Infrastructure.Layout
{
	/// <summary>
	/// Places sponsored content cards two columns wide (2x1 or 2x2), in the sizes that fit where they are placed:
	/// they cannot be resized or cropped later.
	/// </summary>
	public class SponsoredContentCardBehaviour : IPlacementBehaviour
	{
		/// <inheritdoc />
		public CardPlacementInfo GetCardPlacementInfo(AbstractLayout layout, ICard card, int rowIndex, int columnIndex)
		{
			CardSizes validSizes = CardSizes.None;

			foreach (var size in (CardSizes.Size2x1 | CardSizes.Size2x2).GetUniqueSizes())
			{
				size.GetSize(out int width, out int height);
				if (layout.CanPlaceCard(rowIndex, columnIndex, width, height))
				{
					validSizes |= size;
				}
			}

			return new CardPlacementInfo()
			{
				CardSizes = validSizes
			};
		}

		/// <inheritdoc />
		public void OnCardPlaced(AbstractLayout layout, AbstractCard card)
		{
		}

		/// <inheritdoc />
		public void Reset(CardLayoutStyleInfo info)
		{
		}
	}
}
