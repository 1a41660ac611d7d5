using System;

namespace Shared.Core.Infrastructure.Layout
{
	public class MosaicSectionFactory : ISectionFactory
	{
		public string StreamName { get; set; }
		public int MaxNumRows { get; set; }

		/// <summary>
		/// When the card size is not 0, this implies to use only a single size for every card in the section.
		/// </summary>
		public CardSizes UniformCardSize { get; set; }

		public ISection Create(CardStreams layoutStreams, Random random)
		{
			ArgumentValidator.ValidateNull(nameof(layoutStreams), layoutStreams);
			ArgumentValidator.ValidateNullOrWhiteSpace(nameof(StreamName), StreamName);

			// The named stream must already be in layoutStreams, so the style's stream factories
			// must have created it first.
			return new MosaicSection(layoutStreams.GetStream(StreamName), MaxNumRows, random) { UniformCardSize = this.UniformCardSize };
		}
	}
}
