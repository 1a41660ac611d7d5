/*
 * Creates a SponsoredContentCardBehaviour with no settings and ignores the random source.
 */
using System;

namespace Shared.Core.Infrastructure.Layout
{
	public class SponsoredContentCardBehaviourFactory : IPlacementBehaviourFactory
	{
		public IPlacementBehaviour CreateBehaviour(Random random)
		{
			return new SponsoredContentCardBehaviour();
		}
	}
}
