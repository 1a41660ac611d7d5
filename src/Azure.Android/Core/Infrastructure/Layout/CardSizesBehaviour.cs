namespace Shared.Core.Infrastructure.Layout
{
	/// <summary>
	/// Limits cards to the given sizes.
	/// </summary>
	public class CardSizesBehaviour : IPlacementBehaviour
	{
		private readonly CardSizes cardSizes;

		/// <summary>
		/// Initializes a new instance of the <see cref="CardSizesBehaviour"/> class.
		/// </summary>
		public CardSizesBehaviour(CardSizes cardSizes)
		{
			this.cardSizes = cardSizes;
		}

		/// <inheritdoc />
		public CardPlacementInfo GetCardPlacementInfo(AbstractLayout layout, ICard card, int rowIndex, int columnIndex)
		{
			return new CardPlacementInfo()
			{
				CardSizes = cardSizes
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
