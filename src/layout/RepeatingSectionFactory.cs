/*
 * Builds a RepeatingSection whose generator calls the nested Section factory again for each new
 * section, reusing the same streams and random source.
 */
using System;

namespace Shared.Core.Infrastructure.Layout
{
	public class RepeatingSectionFactory : ISectionFactory
	{
		public int MaxGeneratedSections { get; set; }
		public ISectionFactory Section { get; set; }

		public ISection Create(CardStreams layoutStreams, Random random)
		{
			ArgumentValidator.ValidateNull(nameof(layoutStreams), layoutStreams);
			ArgumentValidator.ValidateNull(nameof(Section), Section);

			// Create the section once up front before wrapping it in a repeating section.
			Section.Create(layoutStreams, random);

			// Any exception from the nested factory has already surfaced in the call above, before
			// the generator exists.
			var repeatingSection = new RepeatingSection(() =>
			{
				return this.Section.Create(layoutStreams, random);
			});

			// A value of zero or less leaves MaxGeneratedSections as RepeatingSection sets it.
			if (this.MaxGeneratedSections > 0)
			{
				repeatingSection.MaxGeneratedSections = this.MaxGeneratedSections;
			}

			return repeatingSection;
		}
	}
}
