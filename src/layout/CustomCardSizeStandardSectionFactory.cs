/*
 * Builds a CustomCardSizeStandardSection over the stream named by StreamName with MaxNumRows and
 * random. It copies CardSize and ImmediateSizes, both of which stay Size1x1 when the JSON omits
 * them.
 */
using System;

namespace Shared.Core.Infrastructure.Layout
{
	public class CustomCardSizeStandardSectionFactory : ISectionFactory
	{
		public string StreamName { get; set; }

		public int MaxNumRows { get; set; }

		public CardSizes CardSize { get; set; } = CardSizes.Size1x1;

		public CardSizes ImmediateSizes { get; set; } = CardSizes.Size1x1;

		public ISection Create(CardStreams layoutStreams, Random random)
		{
			ArgumentValidator.ValidateNull(nameof(layoutStreams), layoutStreams);
			ArgumentValidator.ValidateNullOrWhiteSpace(nameof(StreamName), StreamName);

			return new CustomCardSizeStandardSection(layoutStreams.GetStream(StreamName), MaxNumRows, random) { CardSize = this.CardSize, ImmediateSizes = this.ImmediateSizes };
		}
	}
}
