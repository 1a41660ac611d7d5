using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Shared.Core.Infrastructure.Layout
{
    /// <summary>
    /// A grid of a fixed number of columns and as many rows as its cards need. Each card covers
    /// width x height cells that no other card covers; the cards are kept in the order they were placed.
    /// </summary>
    public class AbstractLayout
    {
        private readonly List<AbstractCard> cards = new List<AbstractCard>();
        private readonly List<AbstractCard[]> rows = new List<AbstractCard[]>();

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractLayout"/> class.
        /// </summary>
        /// <param name="numColumns">The number of columns.</param>
        /// <param name="cards">Placed cards to hold at their cells, or null for an empty layout.</param>
        public AbstractLayout(int numColumns = 1, IEnumerable<AbstractCard> cards = null)
        {
            this.NumColumns = numColumns;
            foreach (var card in cards ?? Enumerable.Empty<AbstractCard>())
            {
                this.Add(card);
            }
        }

        /// <summary>
        /// Gets the placed cards, in the order of <see cref="GetCardAt(int)"/>.
        /// </summary>
        public IEnumerable<AbstractCard> Cards => this.cards;

        /// <summary>
        /// Gets the number of placed cards.
        /// </summary>
        public int NumCards => this.cards.Count;

        /// <summary>
        /// Gets the number of columns.
        /// </summary>
        public int NumColumns { get; }

        /// <summary>
        /// Gets the number of rows placed cards or <see cref="Reserve"/> have allocated.
        /// </summary>
        public int NumRows => this.rows.Count;

        /// <summary>
        /// Gets the card at the given position in <see cref="Cards"/>.
        /// </summary>
        public AbstractCard GetCardAt(int position)
        {
            return this.cards[position];
        }

        /// <summary>
        /// Gets the card covering the given cell, or null if the cell is free or outside the grid.
        /// </summary>
        public AbstractCard GetCardAt(int rowIndex, int columnIndex)
        {
            if (rowIndex < 0 || rowIndex >= this.NumRows || columnIndex < 0 || columnIndex >= this.NumColumns)
            {
                return null;
            }

            return this.rows[rowIndex][columnIndex];
        }

        /// <summary>
        /// Tells whether a card of the given size fits at the given cell: inside the columns and on free cells only.
        /// </summary>
        public bool CanPlaceCard(int rowIndex, int columnIndex, int width, int height)
        {
            if (rowIndex < 0 || columnIndex < 0 || width < 1 || height < 1 || columnIndex + width > this.NumColumns)
            {
                return false;
            }

            for (int row = rowIndex; row < rowIndex + height; ++row)
            {
                for (int column = columnIndex; column < columnIndex + width; ++column)
                {
                    if (this.GetCardAt(row, column) != null)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Places a card at the given cell with the given size, adding rows as needed.
        /// </summary>
        /// <returns>The placed card.</returns>
        /// <exception cref="LayoutException">The card does not fit there.</exception>
        public AbstractCard PlaceCard(ICard card, int rowIndex, int columnIndex, int width, int height)
        {
            if (!this.CanPlaceCard(rowIndex, columnIndex, width, height))
            {
                throw new LayoutException(string.Format(
                    CultureInfo.InvariantCulture,
                    "Cannot place card at position=({0},{1}), width={2}, height={3}",
                    rowIndex, columnIndex, width, height));
            }

            var placedCard = new AbstractCard(card, rowIndex, columnIndex, width, height);
            this.Add(placedCard);
            return placedCard;
        }

        /// <summary>
        /// Removes a placed card and frees its cells.
        /// </summary>
        public void RemoveCard(AbstractCard card)
        {
            if (this.cards.Remove(card))
            {
                this.SetCells(card, null);
            }
        }

        /// <summary>
        /// Finds the first free cell at or after the given cell, row by row.
        /// </summary>
        public void FindNextFreeCardPosition(int rowIndex, int columnIndex, out int nextRowIndex, out int nextColumnIndex)
        {
            for (int row = rowIndex, column = columnIndex; ; ++row, column = 0)
            {
                for (; column < this.NumColumns; ++column)
                {
                    if (this.GetCardAt(row, column) == null)
                    {
                        nextRowIndex = row;
                        nextColumnIndex = column;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Allocates rows up to (not including) the given row.
        /// </summary>
        public void Reserve(int endRow)
        {
            while (this.rows.Count < endRow)
            {
                this.rows.Add(new AbstractCard[this.NumColumns]);
            }
        }

        /// <summary>
        /// Orders the cards by row, then by column.
        /// </summary>
        public void OrderCardsCanonically()
        {
            this.cards.Sort((first, second) => first.RowIndex != second.RowIndex
                ? first.RowIndex.CompareTo(second.RowIndex)
                : first.ColumnIndex.CompareTo(second.ColumnIndex));
        }

        /// <summary>
        /// Gets the index of the last row a card covers, or -1 if there are no cards.
        /// </summary>
        public int GetMaxOccupiedRowIndex()
        {
            return this.cards.Select(card => card.RowIndex + card.Height - 1).DefaultIfEmpty(-1).Max();
        }

        /// <summary>
        /// Copies the layout: the copy holds the same cards at the same cells, and changes to either leave the other alone.
        /// </summary>
        public AbstractLayout Copy()
        {
            var copy = new AbstractLayout(this.NumColumns, this.cards);
            copy.Reserve(this.NumRows);
            return copy;
        }

        private void Add(AbstractCard card)
        {
            this.Reserve(card.RowIndex + card.Height);
            this.SetCells(card, card);
            this.cards.Add(card);
        }

        private void SetCells(AbstractCard card, AbstractCard value)
        {
            for (int row = card.RowIndex; row < card.RowIndex + card.Height; ++row)
            {
                for (int column = card.ColumnIndex; column < card.ColumnIndex + card.Width; ++column)
                {
                    this.rows[row][column] = value;
                }
            }
        }
    }
}
