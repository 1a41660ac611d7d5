using System;
using System.Collections.Generic;

namespace Shared.Core.Infrastructure.Layout
{
	/// <summary>
	/// Represents a style a layout supports.  Easiest to think about with the Main pages where we have styles
	/// of Default, Newsy, Basic.
	/// </summary>
	public class CardLayoutStyleFactory
	{
		/// <summary>
		/// The card streams to create to leverage when creating the card layout.  The style contains
		/// the full set of card streams so that all layouts built off these streams, and only these streams,
		/// have access to them.
		/// </summary>
		public ICardStreamFactory[] Streams { get; set; }

		/// <summary>
		/// Map of LayoutType (Browse, Search) to CardLayoutFactory for this layout style.
		/// </summary>
		public Dictionary<string, CardLayoutFactory> Layouts { get; set; }

		/// <summary>
		/// Constructs a set of card streams from the card stream factories.
		/// </summary>
		/// <param name="random">Random number generator to pull from</param>
		/// <returns>Set of card streams representing the style</returns>
		public CardStreams CreateCardStreams(Random random)
		{
			// Factories run in array order. A stream that looks up another by name, such as
			// ReferenceCardStream, must come after it, because the other stream has to be in
			// layoutStreams already.
			ArgumentValidator.ValidateNull(nameof(Streams), Streams);

			var layoutStreams = new CardStreams();

			foreach (var streamFactory in Streams)
			{
				// Create the card stream and set it active
				streamFactory.CreateCardStream(random, layoutStreams);
				// Only top-level streams are marked active; streams nested inside composites are
				// added by name but not activated here.
				layoutStreams.AddActiveStream(streamFactory.UniqueName);
			}

			return layoutStreams;
		}

		/// <summary>
		/// Constructs a card layout using the provided layout information from a set of stream, with the layout style's
		/// layout factory specified by the layout info data.
		/// </summary>
		/// <param name="info">The style info used to identify the layout factory to create from, e.g. Browse/Search</param>
		/// <param name="layoutStreams">The pre-created set of card streams to build the layout from.</param>
		/// <param name="random">Random number generator to pull from</param>
		/// <returns>The card layout for the style and type specified by layout styleinfo</returns>
		public CardLayout CreateCardLayout(CardLayoutStyleInfo info, CardStreams layoutStreams, Random random)
		{
			ArgumentValidator.ValidateNull(nameof(Streams), Streams);
			ArgumentValidator.ValidateNull(nameof(Layouts), Layouts);
			ArgumentValidator.ValidateNull(nameof(info), info);
			ArgumentValidator.ValidateNullOrWhiteSpace(nameof(info.LayoutType), info.LayoutType);

			// An unknown LayoutType throws ArgumentException naming the style.
			if (!Layouts.TryGetValue(info.LayoutType, out var factory))
			{
				throw new ArgumentException("LayoutStyle '" + info.StyleName + "' does not contain data for the layoutType '" + info.LayoutType + "'");
			}

			return factory.Create(layoutStreams, random);
		}
	}
}
