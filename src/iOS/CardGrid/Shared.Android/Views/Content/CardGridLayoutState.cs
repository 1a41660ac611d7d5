using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Core.Infrastructure.Layout;

namespace Shared.Android.Views.Content
{
	/// <summary>
	/// The pixel grid of a card layout for <see cref="ContentCardsLayoutManager"/>: which card covers each cell, where
	/// each column starts and how high each row is. Columns share the width (less the layout padding), never narrower
	/// than the minimum column width; a card is as high as its width in the aspect of its units (plus its margins), and a
	/// row as high as the tallest share of the cards covering it.
	/// </summary>
	public class CardGridLayoutState
	{
		#region Properties

		public int CachedWidthPx { get; private set; }

		public int CachedHeightPx { get; private set; }

		public int CachedWidthDp { get; private set; }

		public int CachedHeightDp { get; private set; }

		public int MaxNumRows => cellPositions.Count;

		public int MaxNumColumns { get; private set; }

		public int MaxNumCards { get; private set; }

		public int TotalRowHeights { get; private set; }

		public int[] RowHeights { get; private set; } = new int[0];

		/// <summary>
		/// The left edge of each column, and the right edge of the last one at index <see cref="MaxNumColumns"/>.
		/// </summary>
		public int[] ColumnPositionOffsets { get; private set; } = new int[1];

		#endregion

		#region Backing Variables

		private readonly List<int[]> cellPositions = new List<int[]>();
		private readonly List<int> rowHeights = new List<int>();

		#endregion

		#region Methods

		public void InitializeLayoutState(ICardLookup cardLookup, int widthPx, int heightPx, int widthDp, int heightDp, int minColumnWidth)
		{
			CachedWidthPx = widthPx;
			CachedHeightPx = heightPx;
			CachedWidthDp = widthDp;
			CachedHeightDp = heightDp;
			MaxNumColumns = cardLookup.GetNumColumns();
			MaxNumCards = 0;
			cellPositions.Clear();
			rowHeights.Clear();

			var (paddingLeft, _, paddingRight, _) = cardLookup.GetLayoutPaddingPx(widthPx, heightPx, widthDp, heightDp);
			var availableWidth = Math.Max(0, widthPx - paddingLeft - paddingRight);
			var density = widthDp > 0 ? (float)widthPx / widthDp : 1f;
			var minColumnWidthPx = (int)Math.Round(minColumnWidth * density);
			var columnsFit = MaxNumColumns > 0 && availableWidth / MaxNumColumns >= minColumnWidthPx;

			ColumnPositionOffsets = new int[MaxNumColumns + 1];
			for (int column = 0; column <= MaxNumColumns; column++)
			{
				ColumnPositionOffsets[column] = paddingLeft + (columnsFit ? column * availableWidth / MaxNumColumns : column * minColumnWidthPx);
			}

			ExtendLayoutState(cardLookup);
		}

		public void ExtendLayoutState(ICardLookup cardLookup)
		{
			var numCards = cardLookup.GetNumCards();

			for (int position = MaxNumCards; position < numCards; position++)
			{
				var cardInfo = cardLookup.GetCardInfo(position);
				if (cardInfo != null)
				{
					AddCard(cardLookup, cardInfo);
				}
			}

			MaxNumCards = Math.Max(MaxNumCards, numCards);
			RowHeights = rowHeights.ToArray();
			TotalRowHeights = rowHeights.Sum();
		}

		/// <summary>
		/// The position of the card covering the cell, or -1 when no card covers it.
		/// </summary>
		public int GetCellPosition(int row, int column)
		{
			if (row < 0 || row >= cellPositions.Count || column < 0 || column >= MaxNumColumns)
			{
				return -1;
			}

			return cellPositions[row][column];
		}

		public int GetColumnSpanWidth(int column, int columnSpan)
		{
			if (columnSpan <= 0 || column < 0 || column >= MaxNumColumns)
			{
				return 0;
			}

			return ColumnPositionOffsets[Math.Min(column + columnSpan, MaxNumColumns)] - ColumnPositionOffsets[column];
		}

		public int GetRowSpanHeight(int row, int rowSpan)
		{
			var height = 0;
			for (int rowIndex = Math.Max(row, 0); rowIndex < Math.Min(row + rowSpan, RowHeights.Length); rowIndex++)
			{
				height += RowHeights[rowIndex];
			}

			return height;
		}

		public bool IsValidItem(GridCardInfo cardInfo)
		{
			return cardInfo != null
				&& cardInfo.Position >= 0 && cardInfo.Position < MaxNumCards
				&& cardInfo.RowIndex >= 0 && cardInfo.RowIndex < MaxNumRows
				&& cardInfo.ColumnIndex >= 0 && cardInfo.ColumnIndex < MaxNumColumns;
		}

		private void AddCard(ICardLookup cardLookup, GridCardInfo cardInfo)
		{
			var rowSpan = Math.Max(1, cardInfo.RowSpan);
			var lastColumn = Math.Min(cardInfo.ColumnIndex + Math.Max(1, cardInfo.ColumnSpan), MaxNumColumns);

			while (cellPositions.Count < cardInfo.RowIndex + rowSpan)
			{
				cellPositions.Add(Enumerable.Repeat(-1, MaxNumColumns).ToArray());
				rowHeights.Add(0);
			}

			for (int row = cardInfo.RowIndex; row < cardInfo.RowIndex + rowSpan; row++)
			{
				for (int column = cardInfo.ColumnIndex; column < lastColumn; column++)
				{
					cellPositions[row][column] = cardInfo.Position;
				}
			}

			var (marginLeft, marginTop, marginRight, marginBottom) = cardLookup.GetCardMarginPx(cardInfo.Position, CachedWidthPx, CachedHeightPx, CachedWidthDp, CachedHeightDp);
			var cardWidth = GetColumnSpanWidth(cardInfo.ColumnIndex, cardInfo.ColumnSpan) - marginLeft - marginRight;
			var cardHeight = cardInfo.Width > 0 && cardInfo.Height > 0 ? cardWidth * cardInfo.Height / cardInfo.Width : cardWidth;
			var rowShare = (cardHeight + marginTop + marginBottom + rowSpan - 1) / rowSpan;

			for (int row = cardInfo.RowIndex; row < cardInfo.RowIndex + rowSpan; row++)
			{
				rowHeights[row] = Math.Max(rowHeights[row], rowShare);
			}
		}

		#endregion
	}
}
