using System.Collections.Generic;

namespace Shared.Core.Infrastructure.Layout
{
	/// <summary>
	/// A top-level collection for a page having various types of layouts.
	/// E.g. A Main page may have Main Landing, Main Detail and Main Category
	/// This is meant to be the deserialized version of the JSON which can then be translated into
	/// an already implemented page and set of layouts.
	/// </summary>
	public class CardLayoutPageCollectionFactory
	{
		/// <summary>
		/// The layout ID of the page collection.
		/// </summary>
		public string LayoutId { get; set; }

		/// <summary>
		/// A Map from the name of a page to the page information which contains the various
		/// layouts for that page.  Each page can have multiple layouts supported.
		/// </summary>
		public Dictionary<string, CardLayoutPageFactory> Pages { get; set; }
	}
}
