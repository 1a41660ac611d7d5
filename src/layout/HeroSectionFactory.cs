/*
 * Builds a HeroSection over the stream named by StreamName with MaxNumRows and random, copying
 * both flags. The flags start true, so the configuration only needs to set them to turn them off.
 */
using System;

namespace Shared.Core.Infrastructure.Layout
{
	public class HeroSectionFactory : ISectionFactory
	{
		public string StreamName { get; set; }
		public int MaxNumRows { get; set; }
		public bool ShrinkToFitContent { get; set; } = true;
		public bool DiscardPartialRows { get; set; } = true;

		public ISection Create(CardStreams layoutStreams, Random random)
		{
			ArgumentValidator.ValidateNull(nameof(layoutStreams), layoutStreams);
			ArgumentValidator.ValidateNullOrWhiteSpace(nameof(StreamName), StreamName);

			return new HeroSection(layoutStreams.GetStream(StreamName), MaxNumRows, random) { ShrinkToFitContent = this.ShrinkToFitContent, DiscardPartialRows = this.DiscardPartialRows };
		}
	}
}
