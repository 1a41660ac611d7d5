namespace Shared.Core.Infrastructure.Layout
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Shared.Core.Infrastructure.Logging;

    /// <summary>
    /// Helper methods for section classes to create clean line breaks for varying layouts
    /// </summary>
    public class SectionLineBreakHelpers
    {
        /// <summary>
        /// Creates a clean line break occurring in the current layout position
        /// </summary>
        /// <param name="layout">The layout instance to break</param>
        /// <param name="cardStream">The card stream to use</param>
        /// <param name="maxLineBreakRow">The maximum line break row to use</param>
        /// <returns>The row index of the last clean row break that was totally filled with cards</returns>
        public static int CreateCleanLineBreak(AbstractLayout layout, ICardStream cardStream, int maxLineBreakRow)
        {
            // First see if we can find a row that is completely full
            // We should be targetting a new row, otherwise all bets are off
            for (int lastFullRowIndex = FindLastFullRow(layout, layout.NumRows - 1); lastFullRowIndex >= 0 && lastFullRowIndex >= maxLineBreakRow - 1; lastFullRowIndex = FindLastFullRow(layout, lastFullRowIndex - 1))
            {
                // ToList forces the lazy removal. Every card below the full row goes back to the
                // stream, including cards that start higher but reach below it.
                List<AbstractCard> removedCards = RemoveCardsFromRows(layout, cardStream, lastFullRowIndex + 1, layout.NumRows).ToList();
                // A removed card may start above the full row. Refilling from its top row restores
                // those cells. If nothing was removed, this stays NumRows.
                int minRowIndex = layout.NumRows;
                foreach (AbstractCard removedCard in removedCards)
                {
                    minRowIndex = Math.Min(minRowIndex, removedCard.RowIndex);
                }

                FillRows(layout, cardStream, minRowIndex, lastFullRowIndex + 1);

                // Removing a tall card can empty cells in the row itself. If the 1x1 refill could
                // not close them, the next full row up is tried.
                if (IsRowFull(layout, lastFullRowIndex))
                {
                    return lastFullRowIndex;
                }
            }

            // No rows have full rows, remove everything starting on the first clean line break
            if (maxLineBreakRow == 0)
            {
                // ToList is required because RemoveCardsFromRows is an iterator; without
                // enumeration nothing would be removed or pushed back.
                RemoveCardsFromRows(layout, cardStream, 0, layout.NumRows).ToList();
                FillRows(layout, cardStream, 0, 1);
            }

            // Returns 0 both when the layout was cleared and refilled and when no full row at or
            // after maxLineBreakRow - 1 could be kept.
            return 0;
        }

        /// <summary>
        /// Checks if a row index is full of cards
        /// </summary>
        /// <param name="layout">The layout to check</param>
        /// <param name="rowIndex">The row index to check</param>
        /// <returns>True if the row index is full of cards, else false</returns>
        public static bool IsRowFull(AbstractLayout layout, int rowIndex)
        {
            for (int colIndex = 0; colIndex < layout.NumColumns; ++colIndex)
            {
                if (layout.GetCardAt(rowIndex, colIndex) == null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Finds the index of the last row that is full of cards
        /// </summary>
        /// <param name="layout">The layout to find in</param>
        /// <param name="startRowIndex">The row index to start searching at</param>
        /// <returns>The last full row index, or negative if none were found</returns>
        public static int FindLastFullRow(AbstractLayout layout, int startRowIndex)
        {
            // A negative start returns -1 at once, which ends the row search in
            // CreateCleanLineBreak.
            for (int rowIndex = startRowIndex; rowIndex >= 0; --rowIndex)
            {
                if (IsRowFull(layout, rowIndex))
                {
                    return rowIndex;
                }
            }

            return -1;
        }

        /// <summary>
        /// Places all unresizable cards in rows back the card stream, and returns an enumerator for resizable cards
        /// </summary>
        /// <param name="layout">The layout to operate on</param>
        /// <param name="cardStream">The card stream to replace the unresizable cards into</param>
        /// <param name="startRowIndex">The row index to start the operation at</param>
        /// <param name="endRowIndex">The row index to stop the operation at</param>
        /// <returns>All cards that were in those rows</returns>
        public static IEnumerable<AbstractCard> RemoveCardsFromRows(AbstractLayout layout, ICardStream cardStream, int startRowIndex, int endRowIndex)
        {
            // Only the end is clamped; startRowIndex is used as given.
            endRowIndex = Math.Min(layout.NumRows, endRowIndex);
            // Lazy: cards are removed and pushed back only as the caller enumerates. The scan runs
            // backwards, so cards reach PushCard in reverse reading order.
            for (int rowIndex = endRowIndex - 1; rowIndex >= startRowIndex; --rowIndex)
            {
                for (int colIndex = layout.NumColumns - 1; colIndex >= 0; --colIndex)
                {
                    AbstractCard card = layout.GetCardAt(rowIndex, colIndex);
                    if (card != null)
                    {
                        // Removing the card before the next cell is read means a card covering
                        // several cells is returned and pushed only once.
                        layout.RemoveCard(card);

                        cardStream.PushCard(card.Card);
                        yield return card;
                    }
                }
            }
        }

        /// <summary>
        /// Tries to place a 1x1 card in a 1x1 spot
        /// </summary>
        /// <param name="layout">The layout to use</param>
        /// <param name="cardStream">The card stream to use</param>
        /// <param name="rowIndex">The row index to place the card at</param>
        /// <param name="columnIndex">The column index to place the card at</param>
        /// <returns>The card that was placed,or null if one was not found</returns>
        public static AbstractCard Place1x1Card(AbstractLayout layout, ICardStream cardStream, int rowIndex, int columnIndex)
        {
            // Uses the first offered card that allows 1x1. Cards offered earlier that do not allow
            // 1x1 are skipped.
            foreach (CardInfo item in cardStream.GetCards(layout, rowIndex, columnIndex))
            {
                if (item.PlacementInfo.CardSizes.HasFlag(CardSizes.Size1x1))
                {
                    int width;
                    int height;
                    CardSizeHelpers.GetSize(CardSizes.Size1x1, out width, out height);
                    AbstractCard placedCard = layout.PlaceCard(item.Card, rowIndex, columnIndex, width, height);

                    // The card is already in the layout here, so a failed consume would leave the
                    // stream and the layout out of step.
                    if (!cardStream.TryConsumeCard(placedCard, layout))
                    {
                        throw new LayoutException(string.Format(
                                CultureInfo.InvariantCulture,
                                "Stream error, failed to consume card at position=({0},{1}), width={2}, height={3}",
                                rowIndex, columnIndex, width, height));
                    }

                    return placedCard;
                }
            }

            return null;
        }

        /// <summary>
        /// Attempts to fill holes in the set of rows given using the card stream
        /// </summary>
        /// <param name="layout">The layout to operate on</param>
        /// <param name="cardStream">The card stream to use</param>
        /// <param name="startRowIndex">The row to start at</param>
        /// <param name="endRowIndex">The row to end at</param>
        public static void FillRows(AbstractLayout layout, ICardStream cardStream, int startRowIndex, int endRowIndex)
        {
            int currentRow;
            int currentColumn;

            // Fills free cells in reading order with 1x1 cards. It stops at the first free cell at
            // or past endRowIndex, or when the stream has no 1x1 card.
            layout.FindNextFreeCardPosition(startRowIndex, 0, out currentRow, out currentColumn);
            while (currentRow < endRowIndex)
            {
                if (Place1x1Card(layout, cardStream, currentRow, currentColumn) == null)
                {
                    break;
                }

                layout.FindNextFreeCardPosition(currentRow, currentColumn, out currentRow, out currentColumn);
            }
        }
    }
}
