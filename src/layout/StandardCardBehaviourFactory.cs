/*
 * Creates a StandardCardBehaviour with no settings; random is not used.
 */
using System;

namespace Shared.Core.Infrastructure.Layout
{
	public class StandardCardBehaviourFactory : IPlacementBehaviourFactory
	{
		public IPlacementBehaviour CreateBehaviour(Random random)
		{
			return new StandardCardBehaviour();
		}
	}
}
