namespace Shared.Core.Infrastructure.Layout
{
	/// <summary>
	/// Holds cards back until the layout holds a given number of cards, places the next card there at once,
	/// then holds cards back again for the given interval.
	/// </summary>
	public class IntervalPlacementBehaviour : IPlacementBehaviour
	{
		private readonly int startIndex;
		private readonly int intervalIndex;
		private int nextIndex;

		/// <summary>
		/// Initializes a new instance of the <see cref="IntervalPlacementBehaviour"/> class.
		/// </summary>
		/// <param name="startIndex">The number of cards to place before the first card of this behaviour.</param>
		/// <param name="intervalIndex">The number of cards from one card of this behaviour to the next.</param>
		public IntervalPlacementBehaviour(int startIndex, int intervalIndex)
		{
			this.startIndex = startIndex;
			this.intervalIndex = intervalIndex;
			this.nextIndex = startIndex;
		}

		/// <inheritdoc />
		public CardPlacementInfo GetCardPlacementInfo(AbstractLayout layout, ICard card, int rowIndex, int columnIndex)
		{
			if (layout.NumCards < nextIndex)
			{
				return new CardPlacementInfo()
				{
					CardSizes = CardSizes.None
				};
			}

			return new CardPlacementInfo()
			{
				PlacementType = CardPlacementType.Immediate
			};
		}

		/// <inheritdoc />
		public void OnCardPlaced(AbstractLayout layout, AbstractCard card)
		{
			// The placed card is the last one in the layout
			nextIndex = layout.NumCards - 1 + intervalIndex;
		}

		/// <inheritdoc />
		public void Reset(CardLayoutStyleInfo info)
		{
			nextIndex = startIndex;
		}
	}
}
