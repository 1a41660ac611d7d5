using System.Collections.Generic;

namespace Shared.Core.Infrastructure.Layout
{
	/// <summary>
	/// Combines behaviours: a card gets the placement all of them allow, and every one of them hears of its placement.
	/// </summary>
	public class CompositePlacementBehaviour : IPlacementBehaviour
	{
		private readonly List<IPlacementBehaviour> behaviours;

		/// <summary>
		/// Initializes a new instance of the <see cref="CompositePlacementBehaviour"/> class.
		/// </summary>
		public CompositePlacementBehaviour(List<IPlacementBehaviour> behaviours)
		{
			this.behaviours = behaviours;
		}

		/// <inheritdoc />
		public CardPlacementInfo GetCardPlacementInfo(AbstractLayout layout, ICard card, int rowIndex, int columnIndex)
		{
			var placementInfo = new CardPlacementInfo();
			foreach (var behaviour in behaviours)
			{
				placementInfo.Merge(behaviour.GetCardPlacementInfo(layout, card, rowIndex, columnIndex));
			}

			return placementInfo;
		}

		/// <inheritdoc />
		public void OnCardPlaced(AbstractLayout layout, AbstractCard card)
		{
			foreach (var behaviour in behaviours)
			{
				behaviour.OnCardPlaced(layout, card);
			}
		}

		/// <inheritdoc />
		public void Reset(CardLayoutStyleInfo info)
		{
			foreach (var behaviour in behaviours)
			{
				behaviour.Reset(info);
			}
		}
	}
}
