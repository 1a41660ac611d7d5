using System;
using System.Collections.Generic;

namespace Shared.Core.Infrastructure.Layout
{
	/// <summary>
	/// An individual page to build representing a specific content feature such as the home screen (Main Landing), 
	/// drill down pages (Maine Category), etc.  A given page has a number of different layouts (Detail, Search, Browse, etc.) 
	/// and can further contain different styles for those layouts.
	/// Page -> Layout -> Layout Style is the relationship.  You can have Main Landing Page -> Browse Layout -> Default/Newsy styles
	/// </summary>
	public class CardLayoutPageFactory
	{
		/// <summary>
		/// Map of layout style (E.g. "Default"/"Basic"/"Newsy") to its set of layout factories.
		/// </summary>
		public Dictionary<string, CardLayoutStyleFactory> LayoutStyles { get; set; }

		/// <summary>
		/// Uses layout style information to construct the set of card streams for the style.
		/// </summary>
		/// <param name="pageName">The name of the page to construct card streams for.</param>
		/// <param name="info">The layout style information to construct from</param>
		/// <param name="random">Random number generator to pull from</param>
		/// <returns>The card streams constructed from the layout style factory as specified by the layout style info.</returns>
		public CardStreams CreateCardStreams(string pageName, CardLayoutStyleInfo info, Random random)
		{
			// Both info and its StyleName are checked before the lookup. An unknown style throws
			// ArgumentException naming the page.
			ArgumentValidator.ValidateNull(nameof(info), info);
			ArgumentValidator.ValidateNullOrWhiteSpace(nameof(info.StyleName), info.StyleName);

			if (!LayoutStyles.TryGetValue(info.StyleName, out var styles))
			{
				throw new ArgumentException("Page " + pageName + " does not contain data for the layout style '" + info.StyleName + "'");
			}

			// Streams depend only on the style, not on LayoutType, so one CardStreams can be
			// passed to each layout of that style.
			return styles.CreateCardStreams(random);
		}

		/// <summary>
		/// Uses layout style information to construct a card layout object from stream and layout factory information.
		/// </summary>
		/// <param name="pageName">The name of the page to construct cgl for.</param>
		/// <param name="info">The layout style information to construct from.</param>
		/// <param name="layoutStreams">The set of card streams to draw from for the layout.</param>
		/// <param name="random">Random number generator to pull from</param>
		/// <returns></returns>
		public CardLayout CreateCardLayout(string pageName, CardLayoutStyleInfo info, CardStreams layoutStreams, Random random)
		{
			// This is the same style lookup as CreateCardStreams. layoutStreams should come from
			// that call for the same style, since sections look their streams up by name in it.
			ArgumentValidator.ValidateNull(nameof(info), info);
			ArgumentValidator.ValidateNullOrWhiteSpace(nameof(info.StyleName), info.StyleName);

			if (!LayoutStyles.TryGetValue(info.StyleName, out var styles))
			{
				throw new ArgumentException("Page " + pageName + " does not contain data for the layout style '" + info.StyleName + "'");
			}

			// The full info is passed on because the style picks the layout by info.LayoutType.
			return styles.CreateCardLayout(info, layoutStreams, random);
		}
	}
}
