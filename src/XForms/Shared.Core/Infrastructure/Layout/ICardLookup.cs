using System;

namespace Shared.Core.Infrastructure.Layout
{
    /// <summary>
    /// Base class for interface with card layout information, which is independent of the underlying layout manager.
    /// This interface gets passed into the GridCardsLayoutManager to set the lookup table
    /// </summary>
    public interface ICardLookup
    {
        /// <summary>
        /// Gets GridCardInfo describing the card positioned at the specified position in our underlying layout.
        /// </summary>
        GridCardInfo GetCardInfo(int position);

        /// <summary>
        /// Total number of columns in the underlying layout.
        /// </summary>
        int GetNumColumns();

        /// <summary>
        /// Total number of rows in the underlying layout.
        /// </summary>
        int GetNumRows();

        /// <summary>
        /// Gets the total number of cards.
        /// </summary>
        int GetNumCards();

        /// <summary>
        /// Get the padding (Tuple of int, int, int, int representing left, top, right, bottom padding) for the layout given its dimensions.
        /// </summary>
        /// <param name="layoutWidthPx">Width in px of the layout manager we will be using [XForms].</param>
        /// <param name="layoutHeightPx">Height in px of the Layout manager we will be using [XForms].</param>
        /// <param name="layoutWidthDp">Width in Dp of the layout manager</param>
        /// <param name="layoutHeightDp">Height in Density independent pixels of the layout we will be using [XForms].</param>
        /// <returns>(int, int, int, int) Padding (left, top, right, bottom) to apply to the parent layout manager in px.</returns>
        (int, int, int, int) GetLayoutPaddingPx(int layoutWidthPx, int layoutHeightPx, int layoutWidthDp, int layoutHeightDp);

        /// <summary>
        /// Returns the card margins for the card at the specified position.
        /// </summary>
        /// <param name="position">Position of the card to get margins for.</param>
        /// <param name="layoutWidthPx">Width in px of the layout manager we will be using [XForms].</param>
        /// <param name="layoutHeightPx">Height in px of the Layout manager we will be using [XForms].</param>
        /// <param name="layoutWidthDp">Width in Dp of the layout manager</param>
        /// <param name="layoutHeightDp">Height in Density independent pixels of the layout we will be using [XForms].</param>
        /// <returns>(int, int, int, int) Left, top, right and bottom margins in px for the card at the specified position.</returns>
        (int, int, int, int) GetCardMarginPx(int position, int layoutWidthPx, int layoutHeightPx, int layoutWidthDp,
            int layoutHeightDp);
    }
    
        /// <summary>
    /// Provides information describing a particular card positioned in an underlying layout manager.
    /// </summary>
    public class GridCardInfo
    {
        /// <summary>
        /// RowSpan and ColumnSpan come before Width and Height, and all four are ints, so swapped
        /// arguments compile silently.
        /// </summary>
        public GridCardInfo(int position, int rowIndex, int columnIndex, int rowSpan, int columnSpan, int width, int height)
        {
            Position = position;
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
            RowSpan = rowSpan;
            ColumnSpan = columnSpan;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Card index in layout.
        /// </summary>
        public int Position { get; set; } 

        /// <summary>
        /// Index of the row the card starts in.
        /// </summary>
        public int RowIndex { get; set; }

        /// <summary>
        /// Index of the column the card starts in.
        /// </summary>
        public int ColumnIndex { get; set; }

        /// <summary>
        /// Number of rows this card spans.
        /// </summary>
        public int RowSpan { get; set; }

        /// <summary>
        /// Number of columns this card spans.
        /// </summary>
        public int ColumnSpan { get; set; }

        /// <summary>
        /// Width of the Card in xforms card units.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Height of the card in xforms card units.
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Value equality over all seven mutable fields. Changing a field while the object is a
        /// hash key changes its hash.
        /// </summary>
        public override bool Equals(object obj)
        {
            var gci = obj as GridCardInfo;
            if (gci == null) { return false; }

            return (Position == gci.Position) &&
                (RowIndex == gci.RowIndex) &&
                (ColumnIndex == gci.ColumnIndex) &&
                (RowSpan == gci.RowSpan) &&
                (ColumnSpan == gci.ColumnSpan) &&
                (Width == gci.Width) &&
                (Height == gci.Height);
        }

        public override int GetHashCode()
        {
            // Uses multiply-by-23 hashing starting from 17 * 23 = 391. In the default unchecked
            // context the products wrap on overflow instead of throwing.
            return (((((((17 * 23) + Position.GetHashCode()) * 23 + RowIndex.GetHashCode()) * 23 + ColumnIndex.GetHashCode()) * 23 + RowSpan.GetHashCode()) * 23 + ColumnSpan.GetHashCode()) * 23 + Width.GetHashCode()) * 23 + Height.GetHashCode();
        }
    }
    
    /// <summary>
    /// Values are fixed at construction. Equality uses only StyleName and LayoutType, so
    /// CardLayoutStyleManager treats a resize within one layout type as no change.
    /// </summary>
    public class CardLayoutStyleInfo
    {
        public CardLayoutStyleInfo(string styleName, string layoutType, int numOfColumns, int approximateColumnWidthDip)
        {
            StyleName = styleName;
            LayoutType = layoutType;
            NumOfColumns = numOfColumns;
            ApproximateColumnWidthDip = approximateColumnWidthDip;
        }

        /// <summary>
        /// Style name.
        /// </summary>
        public string StyleName { get; private set; }

        /// <summary>
        /// Layout type string.
        /// </summary>
        public string LayoutType { get; private set; }

        /// <summary>
        /// Number of columns (for a four column layout will return 4).
        /// </summary>
        public int NumOfColumns { get; private set; }

        /// <summary>
        /// Approximate width of a column in DIP.
        /// </summary>
        /// 
        /// <example>
        /// For a 1600 DIP wide screen and a 4 colum layout, the approximate column width will be 400 (1600/4)
        /// </example>
        public int ApproximateColumnWidthDip { get; private set; }

        public override bool Equals(object rhs)
        {
            var other = rhs as CardLayoutStyleInfo;

            // Two infos with equal names, including both null, compare equal whatever their column
            // counts.
            return (
                (other != null) &&
                (StyleName == other.StyleName) &&
                (LayoutType == other.LayoutType)
                );
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields as Equals. It throws NullReferenceException if either is
            // null.
            return ((17 * 23) + StyleName.GetHashCode()) * 23 + LayoutType.GetHashCode();
        }
    }
}
