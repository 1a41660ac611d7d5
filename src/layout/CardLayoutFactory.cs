/*
 * Builds one CardLayout with NumColumns columns. It attaches the fallback stream only when a name
 * is set, then creates each section factory's section in array order against the same streams and
 * random source. An empty Sections array throws.
 */
using System;

namespace Shared.Core.Infrastructure.Layout
{
	public class CardLayoutFactory
	{
		public int NumColumns { get; set; }
		public string FallbackStreamName { get; set; }
		public ISectionFactory[] Sections { get; set; }

		public CardLayout Create(CardStreams layoutStreams, Random random)
		{
			ArgumentValidator.ValidateNull("Sections", Sections);

			if (Sections.Length == 0)
			{
				throw new ArgumentException("Must provide at least one section in card layout", "Sections");
			}

			var layout = new CardLayout(NumColumns);

			if (!string.IsNullOrWhiteSpace(FallbackStreamName))
			{
				layout.FallbackStream = layoutStreams.GetStream(FallbackStreamName);
			}

			for (var i = 0; i < Sections.Length; i++)
			{
				var section = Sections[i].Create(layoutStreams, random);
				layout.AddSection(section);
			}

			return layout;
		}
	}
}
