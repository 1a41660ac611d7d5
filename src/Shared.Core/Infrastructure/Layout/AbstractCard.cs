namespace Shared.Core.Infrastructure.Layout
{
    /// <summary>
    /// A card placed in an <see cref="AbstractLayout"/>: the card and the cells it covers.
    /// </summary>
    public class AbstractCard
    {
        internal AbstractCard(ICard card, int rowIndex, int columnIndex, int width, int height)
        {
            this.Card = card;
            this.RowIndex = rowIndex;
            this.ColumnIndex = columnIndex;
            this.Width = width;
            this.Height = height;
        }

        /// <summary>
        /// Gets the placed card.
        /// </summary>
        public ICard Card { get; }

        /// <summary>
        /// Gets the row of the card's top left cell.
        /// </summary>
        public int RowIndex { get; }

        /// <summary>
        /// Gets the column of the card's top left cell.
        /// </summary>
        public int ColumnIndex { get; }

        /// <summary>
        /// Gets the number of columns the card covers.
        /// </summary>
        public int Width { get; }

        /// <summary>
        /// Gets the number of rows the card covers.
        /// </summary>
        public int Height { get; }
    }
}
