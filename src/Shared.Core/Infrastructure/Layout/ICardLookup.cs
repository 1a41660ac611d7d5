namespace Shared.Core.Infrastructure.Layout
{
    public interface ICardLookup
    {
        /// <summary>
        /// Rows and columns describe the grid. Cards can span several cells, so GetNumCards can be
        /// less than rows times columns.
        /// </summary>
        int GetNumRows();

        int GetNumColumns();

        int GetNumCards();

        /// <summary>
        /// position is a flat card index from 0 to GetNumCards() minus one.
        /// </summary>
        GridCardInfo GetCardInfo(int position);

        /// <summary>
        /// Gets the number of pixels to add to the top/bottom bleed (to reduce jank in cosmale, generally).
        /// </summary>
        /// <param name="layoutWidthPx">The width of the container in pixels.</param>
        /// <param name="layoutHeightPx">The height container in pixels.</param>
        /// <param name="layoutWidthDp">The width of the container in dp.</param>
        /// <param name="layoutHeightDp">The height of the container in dp.</param>
        /// <returns></returns>
        (int left, int top, int right, int bottom) GetLayoutPaddingPx(int layoutWidthPx, int layoutHeightPx, int layoutWidthDp, int layoutHeightDp);

        (int left, int top, int right, int bottom) GetCardMarginPx(int position, int layoutWidthPx, int layoutHeightPx, int layoutWidthDp, int layoutHeightDp);
    }
}
