/*
 * Passes MaxNumberOfCardsToPlace unchanged to a new behaviour; the random source is not used.
 */
using System;

namespace Shared.Core.Infrastructure.Layout
{
	public class MaxCardsPlacementBehaviourFactory : IPlacementBehaviourFactory
	{
		public int MaxNumberOfCardsToPlace { get; set; }

		public IPlacementBehaviour CreateBehaviour(Random random)
		{
			return new MaxCardsPlacementBehaviour(this.MaxNumberOfCardsToPlace);
		}
	}
}
