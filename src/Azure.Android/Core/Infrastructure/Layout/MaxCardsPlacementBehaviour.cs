namespace Shared.Core.Infrastructure.Layout
{
	/// <summary>
	/// Lets no more than a given number of cards be placed in a layout.
	/// </summary>
	public class MaxCardsPlacementBehaviour : IPlacementBehaviour
	{
		private readonly int maxNumberOfCardsToPlace;
		private int numberOfCardsPlaced;

		/// <summary>
		/// Initializes a new instance of the <see cref="MaxCardsPlacementBehaviour"/> class.
		/// </summary>
		public MaxCardsPlacementBehaviour(int maxNumberOfCardsToPlace)
		{
			this.maxNumberOfCardsToPlace = maxNumberOfCardsToPlace;
		}

		/// <inheritdoc />
		public CardPlacementInfo GetCardPlacementInfo(AbstractLayout layout, ICard card, int rowIndex, int columnIndex)
		{
			return new CardPlacementInfo()
			{
				CardSizes = numberOfCardsPlaced < maxNumberOfCardsToPlace ? CardSizes.All : CardSizes.None
			};
		}

		/// <inheritdoc />
		public void OnCardPlaced(AbstractLayout layout, AbstractCard card)
		{
			numberOfCardsPlaced++;
		}

		/// <inheritdoc />
		public void Reset(CardLayoutStyleInfo info)
		{
			numberOfCardsPlaced = 0;
		}
	}
}
