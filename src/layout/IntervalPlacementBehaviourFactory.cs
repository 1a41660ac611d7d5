/*
 * Draws a start index and an interval, each uniformly from its own inclusive range, and builds an
 * IntervalPlacementBehaviour from them after validating both ranges.
 */
using System;

namespace Shared.Core.Infrastructure.Layout
{
	public class IntervalPlacementBehaviourFactory : IPlacementBehaviourFactory
	{
		public int MinStartIndex { get; set; }
		public int MaxStartIndex { get; set; }

		public int MinIntervalIndex { get; set; }
		public int MaxIntervalIndex { get; set; }

		public IPlacementBehaviour CreateBehaviour(Random random)
		{
			ValidatePlacementInfo();

			// Random.Next excludes its upper bound, hence the + 1. For example, Min 2 and Max 4
			// yield 2, 3 or 4, and Min equal to Max always yields that value.
			var startIndex = random.Next(MinStartIndex, MaxStartIndex + 1);
			var intervalIndex = random.Next(MinIntervalIndex, MaxIntervalIndex + 1);

			return new IntervalPlacementBehaviour(startIndex, intervalIndex);
		}

		private void ValidatePlacementInfo()
		{
			if (MinStartIndex < 0 || MaxStartIndex < 0)
			{
				throw new ArgumentException(String.Format("MinStartIndex={0}, MaxStartIndex={1} must be non-negative", MinStartIndex, MaxStartIndex));
			}

			// Start indexes may be 0, but an interval must be at least 1, so 0 is rejected here.
			if (MinIntervalIndex <= 0 || MaxIntervalIndex <= 0)
			{
				throw new ArgumentException(String.Format("MinIntervalIndex={0} and MaxIntervalIndex={1} must be positive", MinIntervalIndex, MaxIntervalIndex));
			}

			if (MinStartIndex > MaxStartIndex)
			{
				throw new ArgumentException(String.Format("MinStartIndex={0} must be less than or equal to MaxStartIndex={1}", MinStartIndex, MaxStartIndex));
			}

			if (MinIntervalIndex > MaxIntervalIndex)
			{
				throw new ArgumentException(String.Format("MinIntervalIndex={0} must be less than or equal to MaxIntervalIndex={1}", MinIntervalIndex, MaxIntervalIndex));
			}
		}
	}
}
