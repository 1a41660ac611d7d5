/*
 * Builds a MultiColumnStandardSection from MaxNumRows and random. StreamName is looked up in
 * layoutStreams, so it must match the UniqueName of a stream created for the same style.
 */
using System;

namespace Shared.Core.Infrastructure.Layout
{
	public class MultiColumnStandardSectionFactory : ISectionFactory
	{
		public string StreamName { get; set; }

		public int MaxNumRows { get; set; }

		public ISection Create(CardStreams layoutStreams, Random random)
		{
			ArgumentValidator.ValidateNull(nameof(layoutStreams), layoutStreams);
			ArgumentValidator.ValidateNullOrWhiteSpace(nameof(StreamName), StreamName);

			return new MultiColumnStandardSection(layoutStreams.GetStream(StreamName), MaxNumRows, random);
		}
	}
}
