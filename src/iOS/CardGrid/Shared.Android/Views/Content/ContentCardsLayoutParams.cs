using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Shared.Android.Views.Content
{
	/// <summary>
	/// Android's equivalent for storing constraint and layout information into a CardView.
	/// 
	/// Since the ContentCardsLayoutManager positions the cards without the aid of custom LayoutParams, it cannot 
	/// store e.g. the row, column, rowSpan and columnSpan to re-extract and re-layout the card. Therefore, this
	/// get/set-able deputy.
	/// </summary>
	public class ContentCardsLayoutParams : RecyclerView.LayoutParams
	{
		public ContentCardsLayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
		{
		}
		public ContentCardsLayoutParams(int width, int height) : base(width, height)
		{

		}
		public ContentCardsLayoutParams(ViewGroup.MarginLayoutParams source) : base(source)
		{

		}
		public ContentCardsLayoutParams(ViewGroup.LayoutParams source) : base(source)
		{
		}
		public ContentCardsLayoutParams(RecyclerView.LayoutParams source) : base(source)
		{
		}

		/// <summary>
		/// Written by LayoutCards on every pass. Read back to map a child to its grid cell through
		/// GetCellPosition and to measure the anchor card's row span.
		/// </summary>
		public int Row { get; set; }
		public int Column { get; set; }
		public int RowSpan { get; set; }
		public int ColumnSpan { get; set; }
	}
}
