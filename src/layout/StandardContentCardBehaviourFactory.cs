/*
 * Creates a StandardContentCardBehaviour with no settings and ignores the random source.
 */
using System;

namespace Shared.Core.Infrastructure.Layout
{
	public class StandardContentCardBehaviourFactory : IPlacementBehaviourFactory
	{
		public IPlacementBehaviour CreateBehaviour(Random random)
		{
			return new StandardContentCardBehaviour();
		}
	}
}
