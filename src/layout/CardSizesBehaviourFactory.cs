/*
 * Turns the configured CardSizes value into a CardSizesBehaviour; the random source is not used.
 */
using System;

namespace Shared.Core.Infrastructure.Layout
{
	public class CardSizesBehaviourFactory : IPlacementBehaviourFactory
	{
		public CardSizes CardSizes { get; set; }

		public IPlacementBehaviour CreateBehaviour(Random random)
		{
			ArgumentValidator.ValidateNull(nameof(CardSizes), CardSizes);

			return new CardSizesBehaviour(this.CardSizes);
		}
	}
}
