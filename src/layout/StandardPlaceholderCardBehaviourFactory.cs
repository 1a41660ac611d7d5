/*
 * Creates a StandardPlaceholderCardBehaviour with no settings and ignores the random source.
 */
using System;

namespace Shared.Core.Infrastructure.Layout
{
	public class StandardPlaceholderCardBehaviourFactory : IPlacementBehaviourFactory
	{
		public IPlacementBehaviour CreateBehaviour(Random random)
		{
			return new StandardPlaceholderCardBehaviour();
		}
	}
}
