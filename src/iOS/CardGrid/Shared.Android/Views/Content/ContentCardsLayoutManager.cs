using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Shared.Core.Infrastructure.Collections;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.ViewModels.Content;
using static Android.Views.View;
using Orientation = Android.Widget.Orientation;

namespace Shared.Android.Views.Content
{
	/// <summary>
	/// Lays cards out on a grid of rows and columns held in CardGridLayoutState, where a card may
	/// span several rows and columns. Scrolls vertically only. firstRenderedRow is the first row
	/// laid out, lastVisibleRow the last, and uppermostVisiblePosition is the adapter position of
	/// the card used as the scroll anchor.
	/// </summary>
	public class ContentCardsLayoutManager : RecyclerView.LayoutManager
	{
		#region Constants

		private const int MaxPrefetchRows = 2;

		#endregion

		#region Constructors

		public ContentCardsLayoutManager(ICardLookup cardLookup, DisplayMetricsDensity density)
		{
			state = new CardGridLayoutState();
			CardLookup = cardLookup;
			viewCache = new SparseArray<View>();
			addedViews = new SparseArray<View>();
			// DisplayMetricsDensity.Default is 160, so a 480 density gives a ratio of 3.0 and a
			// 1080 px width becomes 360 dp.
			densityRatio = (int)density / (float)DisplayMetricsDensity.Default;
		}

		#endregion

		#region Properties

		public string Name { get; set; } = string.Empty;

		public ICardLookup CardLookup { get; private set; }

		public int MinColumnWidth { get; set; } = 100;

		#endregion

		#region Backing Variables

		private int initialVisiblePosition;
		private int uppermostVisiblePosition;
		private int firstRenderedRow;
		private int lastVisibleRow;
		/// <summary>
		/// These are child indexes, not adapter positions. They stay valid only until the child
		/// list changes, so LayoutCards consumes them before it detaches anything.
		/// </summary>
		private List<int> pendingChildIndexesToRemove = new List<int>();
		private bool scrapAllViews;
		/// <summary>
		/// Sum of RowHeights[0 .. firstRenderedRow - 1]. Increment/Decrement/SetFirstRenderedRow
		/// keep it in step, and the scroll offset depends on it.
		/// </summary>
		private int offscreenRowHeights;

		private SparseArray<View> viewCache;
		private SparseArray<View> addedViews;

		private CardGridLayoutState state;
		private float densityRatio;
		#endregion

		#region LayoutManager

		public override RecyclerView.LayoutParams GenerateDefaultLayoutParams()
		{
			return new ContentCardsLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
		}

		public override RecyclerView.LayoutParams GenerateLayoutParams(Context c, IAttributeSet attrs)
		{
			return new ContentCardsLayoutParams(c, attrs);
		}

		public override RecyclerView.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams lp)
		{
			if(lp is ViewGroup.MarginLayoutParams marginParams)
			{
				return new ContentCardsLayoutParams(marginParams);
			}
			else
			{
				return new ContentCardsLayoutParams(lp);
			}
		}

		public override bool CheckLayoutParams(RecyclerView.LayoutParams lp)
		{
			return lp is ContentCardsLayoutParams;
		}

		public override void OnLayoutChildren(RecyclerView.Recycler recycler, RecyclerView.State state)
		{
			// With no items, scrap everything and reset. scrapAllViews is cleared because nothing
			// is left to scrap.
			if(ItemCount == 0)
			{
				DetachAndScrapAttachedViews(recycler);
				Reset();
				scrapAllViews = false;
				return;
			}

			// Android backs up to a previously used layout, which does not come with the previously rendered children
			// in a detached state
			// 
			// http://stackoverflow.com/a/27375287
			if(scrapAllViews)
			{
				DetachAndScrapAttachedViews(recycler);
				scrapAllViews = false;
			}

			// handle potential screen orientation change
			if(Width != this.state.CachedWidthPx)
			{
				// The cached width no longer matches, so rows and columns are rebuilt. Pending
				// child indexes refer to children scrapped here and are dropped.
				InitializeLayoutState();
				DetachAndScrapAttachedViews(recycler);
				pendingChildIndexesToRemove.Clear();
			}

			// helper variable: where the first row should be rendered
			int top = PaddingTop;

			// see if we have a child at the position at which we should layout
			var uppermostView = FindViewByPosition(uppermostVisiblePosition);

			if(uppermostView != null)
			{
				var layoutParams = (ContentCardsLayoutParams)uppermostView.LayoutParameters;

				// handle edge case of GetDecoratedTop (also valid for attached views) reaching more than 
				// a line into negative space when backing up from the end of the dataset.
				int rowIndex = Math.Min(this.state.MaxNumRows - 1, layoutParams.Row);

				if(rowIndex != firstRenderedRow)
				{
					top = SetFirstRenderedRow(rowIndex);
					top = AdjustFirstRenderedRowForUppermostPosition(top);
				}
				else
				{
					top = GetTop(uppermostView);
				}
			}
			else
			{
				// we had previously rendered elements of the list
				int positionToLayout = ChildCount > 0 ? uppermostVisiblePosition : initialVisiblePosition;
				
				// edge case: screen orientation change
				int updatePosition = Math.Min(CardLookup.GetNumCards() - 1, positionToLayout);

				// do count based on data-set provider and proceed with layout only for 
				// valid positions
				var position = CardLookup.GetCardInfo(updatePosition);

				if(this.state.IsValidItem(position))
				{
					top = SetFirstRenderedRow(position.RowIndex);
					top = AdjustFirstRenderedRowForUppermostPosition(top);
				}
			}

			// now layout the cards
			LayoutCards(recycler, state, top);
		}

		public override int ComputeVerticalScrollExtent(RecyclerView.State state)
		{
			// Extent, offset and range are all in pixels. Extent is the viewport height, range is
			// the total row height, and offset is the rows above firstRenderedRow plus how far the
			// anchor's top sits above zero.
			return Height;
		}

		public override int ComputeVerticalScrollOffset(RecyclerView.State state)
		{
			var uppermostView = FindViewByPosition(uppermostVisiblePosition);
			// For example, 600 px of rows offscreen with the anchor top at -120 gives an offset of
			// 720.
			var negativeOffsetInUppermostView = uppermostView != null ? -GetDecoratedTop(uppermostView) : 0;
			return offscreenRowHeights + negativeOffsetInUppermostView;
		}

		public override int ComputeVerticalScrollRange(RecyclerView.State state)
		{
			return this.state.TotalRowHeights;
		}

		public void IncrementFirstRenderedRow()
		{
			// Incrementing first and then adding RowHeights[firstRenderedRow - 1] adds the row
			// that just left the top. DecrementFirstRenderedRow subtracts that same row before
			// decrementing, and it requires firstRenderedRow > 0.
			firstRenderedRow++;
			// firstRenderedRow is invalid at this point, so we need to manage
			// one row behind.
			offscreenRowHeights += state.RowHeights[firstRenderedRow - 1];
		}

		public void DecrementFirstRenderedRow()
		{
			offscreenRowHeights -= state.RowHeights[firstRenderedRow - 1];
			firstRenderedRow--;
		}

		// return negative offset for top
		public int SetFirstRenderedRow(int newIndex)
		{
			int firstCompletelyVisibleRowIndex = 0;
			int negativeTop = 0;
			int offscreenRowHeight = 0;
			for(int rowIndex = state.MaxNumRows - 1; rowIndex >= 0; rowIndex--)
			{
				var rowHeight = state.RowHeights[rowIndex];
				offscreenRowHeight += rowHeight;
				if(offscreenRowHeight >= state.CachedHeightPx)
				{
					negativeTop = -(offscreenRowHeight - state.CachedHeightPx);
					firstCompletelyVisibleRowIndex = rowIndex;
					break;
				}
			}
			if(newIndex > firstCompletelyVisibleRowIndex)
			{
				firstRenderedRow = firstCompletelyVisibleRowIndex;
			}
			else
			{
				firstRenderedRow = newIndex;
				negativeTop = 0;
			}

			offscreenRowHeights = 0;

			for(int idx = 0; idx < firstRenderedRow; idx++)
			{
				offscreenRowHeights += state.RowHeights[idx];
			}

			return negativeTop;
		}

		public int FindFirstCompletelyVisibleItemPosition()
		{
			var firstCompletelyVisiblePosition = int.MaxValue;
			for(int childIdx = 0; childIdx < ChildCount; childIdx++)
			{
				var child = GetChildAt(childIdx);
				var childLayoutParams = (ContentCardsLayoutParams)child.LayoutParameters;
				var position = this.state.GetCellPosition(childLayoutParams.Row, childLayoutParams.Column);
				// Only the top edge is tested. A child whose top is at or below 0 counts, whatever
				// its bottom.
				if(GetDecoratedTop(child) >= 0 && position < firstCompletelyVisiblePosition)
				{
					firstCompletelyVisiblePosition = position;
				}
			}
			// return previous (possibly initial, persisted by the fragment) if we cannot determine
			// an element that is completely visible
			if(firstCompletelyVisiblePosition == int.MaxValue)
			{
				return initialVisiblePosition;
			}
			return firstCompletelyVisiblePosition;
		}

		public int FindFirstVisibleItemPosition()
		{
			var firstVisiblePosition = int.MaxValue;
			for(int childIdx = 0; childIdx < ChildCount; childIdx++)
			{
				var childLayoutParams = (ContentCardsLayoutParams)GetChildAt(childIdx).LayoutParameters;
				var position = this.state.GetCellPosition(childLayoutParams.Row, childLayoutParams.Column);
				if(position < firstVisiblePosition)
				{
					firstVisiblePosition = position;
				}
			}
			// return previous (possibly initial, persisted by the fragment) if we cannot determine
			// an element that is completely visible
			if(firstVisiblePosition == int.MaxValue)
			{
				return initialVisiblePosition;
			}
			return firstVisiblePosition;
		}

		public override void OnAdapterChanged(RecyclerView.Adapter oldAdapter, RecyclerView.Adapter newAdapter)
		{
			base.OnAdapterChanged(oldAdapter, newAdapter);
			Reset();
			InitializeLayoutState();
		}

		public override void OnItemsAdded(RecyclerView recyclerView, int positionStart, int itemCount)
		{
			// Appending at the end (positionStart equals MaxNumCards) only extends the state. An
			// insert elsewhere shifts later positions, so everything is recomputed.
			if(positionStart == state.MaxNumCards)
			{
				// extend only the positions of the new elements, such that the LayoutState can compute their positions
				state.ExtendLayoutState(CardLookup);
			}
			else
			{
				// do a full recalculation for all elements
				InitializeLayoutState();
			}
			RequestLayout();
		}

		public override void OnItemsChanged(RecyclerView recyclerView)
		{
			// Read before InitializeLayoutState, because GetCellPosition maps children through the
			// current state. The next layout returns to this position.
			initialVisiblePosition = FindFirstVisibleItemPosition();
			SetFirstRenderedRow(0);
			lastVisibleRow = 0;
			uppermostVisiblePosition = 0;
			pendingChildIndexesToRemove.Clear();
			scrapAllViews = true;
			InitializeLayoutState();
			RequestLayout();
		}

		public override void OnItemsUpdated(RecyclerView recyclerView, int positionStart, int itemCount)
		{
			// If we are removing or updating a child we need to make sure
			// the layout is updated. Usually we stick with cached Measure / Layout(TLBR) calls,
			// but since this call is used by the FlexibleAdapter to update a section header child
			// for a child that was removed, we cannot simple update the cached values but must
			// force another OnLayoutChildren pass for affected children.
			for(var position = positionStart; position < positionStart + itemCount; position++)
			{
				for(var childIdx = 0; childIdx < ChildCount; childIdx++)
				{
					var childLayoutParams = (ContentCardsLayoutParams)GetChildAt(childIdx).LayoutParameters;
					var childPosition = state.GetCellPosition(childLayoutParams.Row, childLayoutParams.Column);
					if(position == childPosition)
					{
						// Each child sits at one position, so one call records it at most once.
						// Removal is deferred to LayoutCards.
						pendingChildIndexesToRemove.Add(childIdx);
					}
				}
			}

			// finally update layout
			RequestLayout();
		}

		public override bool SupportsPredictiveItemAnimations()
		{
			// no animations for now
			return false;
		}

		public override bool CanScrollHorizontally()
		{
			return false;
		}

		public override bool CanScrollVertically()
		{
			return true;
		}

		public override int ScrollVerticallyBy(int dy, RecyclerView.Recycler recycler, RecyclerView.State state)
		{
			if(ChildCount == 0 || dy == 0)
			{
				return 0;
			}

			var uppermostView = FindViewByPosition(uppermostVisiblePosition);
			if(uppermostView == null)
			{
				return 0;
			}

			// retrieve local variables
			int top = GetTop(uppermostView);

			// compute contentHeight if it hasn't been done already.
			int contentHeight = top + this.state.GetRowSpanHeight(firstRenderedRow, (lastVisibleRow - firstRenderedRow) + 1);

			int movedDistance;

			if(dy < 0)
			{
				// content moving down

				if(firstRenderedRow == 0)
				{
					// we know that there are no rows above us to page in (firstRenderedRow == 0).
					// We do not want to scroll any further up than the padding of PaddingTop.
					// The top row is already positioned start at PaddingTop, so the ViewGroup will
					// not clip anything. If we were to scroll down beyond paddingTop we'd get a glitch
					// at the top of the viewport.
					int allowedScroll = -(this.PaddingTop - top);
					movedDistance = Math.Max(dy, allowedScroll);
				}
				else
				{
					movedDistance = dy;
				}

				// detect if we need to render rows above
				if(top - movedDistance >= 0)
				{
					int newTop = top;
					while(firstRenderedRow > 0 && newTop - movedDistance >= 0)
					{
						DecrementFirstRenderedRow();
						newTop -= this.state.RowHeights[firstRenderedRow];
					}
					// re-adjust new firstRenderedRow such that it starts only with an uppermost view.
					// This will also correct the 'top' position of where to layout the first row
					newTop = AdjustFirstRenderedRowForUppermostPosition(newTop);
					LayoutCards(recycler, state, newTop);
				}
			}
			else
			{
				// content moving up
				// check if we have a blind spot below us, which we need to fill up 

				// This logic computes the overscrolling down problem through the RecyclerView.State param
				// I would have preferred to not keep a first/last completely visible, but persist
				// on our own by watching the childview locations.
				int contentHeightCircaTop = (contentHeight - Height + PaddingBottom);
				int rowSpanIdx;

				// figure out how many rows to fill to provide an upper bound for the scrolled distance
				for(rowSpanIdx = lastVisibleRow + 1; rowSpanIdx < this.state.MaxNumRows
					&& contentHeightCircaTop < dy; contentHeightCircaTop += this.state.RowHeights[rowSpanIdx], rowSpanIdx++) { }

				movedDistance = Math.Max(0, Math.Min(dy, contentHeightCircaTop));

				// render new items (below) only of the 2nd last row is partially cut off 
				// (can leverage state.getItemCount but requires a mapping to a position
				// and a guaranteed unique response per rowSpanIdx)
				ContentCardsLayoutParams lp = (ContentCardsLayoutParams)uppermostView.LayoutParameters;
				// The anchor card, including its row span, would move wholly above 0.
				// firstRenderedRow advances past every row that leaves the top, keeping at least
				// one row, and then re-anchors.
				if(top + this.state.GetRowSpanHeight(lp.Row, lp.RowSpan) - movedDistance < 0)
				{
					// need to inflate views just behind the currently first rendered view
					int tmpTop = top;
					while(firstRenderedRow + 1 < this.state.MaxNumRows && tmpTop + this.state.RowHeights[firstRenderedRow] - movedDistance < 0)
					{
						tmpTop += this.state.RowHeights[firstRenderedRow];
						IncrementFirstRenderedRow();
					}
					tmpTop = AdjustFirstRenderedRowForUppermostPosition(tmpTop);
					LayoutCards(recycler, state, tmpTop);
				}
				else if(contentHeight - movedDistance < Height && lastVisibleRow + 1 < this.state.MaxNumRows)
				{
					// need to inflate the 2nd last row while scrolling up, for smoothness sake
					LayoutCards(recycler, state, top);
				}
			}
			// update vertical position of all children
			OffsetChildrenVertical(-movedDistance);

			return movedDistance;
		}

		public override void CollectAdjacentPrefetchPositions(int dx, int dy, RecyclerView.State state, ILayoutPrefetchRegistry layoutPrefetchRegistry)
		{
			if(ChildCount == 0 || dy == 0)
			{
				return;
			}

			var uppermostView = FindViewByPosition(uppermostVisiblePosition);
			if(uppermostView == null)
			{
				return;
			}
			int top = GetTop(uppermostView);

			// dy >= 0 ? fetch some more rows at the bottom : fetch more rows at the top.
			if(dy >= 0)
			{
				int skipRows = firstRenderedRow;
				int tmpTop = top;

				// compute how many rows are currently displayed on screen
				while(tmpTop < Height && skipRows <= lastVisibleRow && skipRows < this.state.MaxNumRows)
				{
					tmpTop += this.state.RowHeights[skipRows];
					skipRows++;
				}

				// tmpTop now points to 1 row below the bottom -> cut off
				// skipRows now points to the first potentially cut off row (rowIndex).

				int prefetchDistance = Math.Abs(tmpTop - Height);

				// add bottom rows
				var upperBoundExclusive = Math.Min(lastVisibleRow + 1 + MaxPrefetchRows, this.state.MaxNumRows);
				for(int i = lastVisibleRow + 1; i < upperBoundExclusive; i++)
				{
					// must pass the adapter positions along
					AddCardsToPrefetchRegistry(layoutPrefetchRegistry, i, prefetchDistance);
					// compute the next prefetchDistance
					prefetchDistance += this.state.RowHeights[i];
				}
			}
			else
			{
				// Add/Prefetch: prev rows at the top
				// rendered position might be negative
				int skipHeights = Math.Abs(top);

				// Do we support skipping or do we always render them again
				// even though previously rendered views got cached?

				// copy before loop to use for computing distances in the direction of the scroll
				int renderedFirstRow = firstRenderedRow;

				// cap the number of rows to prefetch to avoid clogging up the main thread with scrolling
				int lowerBoundExclusive = Math.Max(0, renderedFirstRow - MaxPrefetchRows);
				for(int rowIdx = renderedFirstRow - 1; rowIdx >= lowerBoundExclusive; rowIdx--)
				{
					skipHeights += this.state.RowHeights[rowIdx];
					AddCardsToPrefetchRegistry(layoutPrefetchRegistry, rowIdx, skipHeights);
				}
			}
		}

		public override void ScrollToPosition(int position)
		{
			// Clamped to [0, ItemCount - 1], which is 0 when there are no items. All children get
			// scrapped, so the next OnLayoutChildren finds no anchor view and lays out from
			// initialVisiblePosition.
			position = Math.Max(0, Math.Min(position, ItemCount - 1));
			initialVisiblePosition = position;
			SetFirstRenderedRow(0);
			lastVisibleRow = 0;
			uppermostVisiblePosition = 0;
			pendingChildIndexesToRemove.Clear();
			scrapAllViews = true;
			RequestLayout();
		}

		#endregion

		#region Methods

		private void Reset()
		{
			initialVisiblePosition = 0;
			SetFirstRenderedRow(0);
			lastVisibleRow = 0;
			uppermostVisiblePosition = 0;
			pendingChildIndexesToRemove.Clear();
			scrapAllViews = true;
		}

		private void InitializeLayoutState()
		{
			// most common path: layout container has constraint set.
			// Cache measurements to avoid remeasuring the same cards over and over.
			// The only time dimensions change are when the device orientation changes
			// or when cards are removed / added (not yet implemented) or when columns
			// are dropped (feature is pending)

			// do not call DetachAndScrap unless there is a configuration change (orientation)
			// or the layout state has changed in an incompatible manner (e.g. remove of a row)

			var widthDp = (int)Math.Round(Width / densityRatio);
			var heightDp = (int)Math.Round(Height / densityRatio);

			state.InitializeLayoutState(CardLookup, Width, Height, widthDp, heightDp, MinColumnWidth);
		}

		// startTop is where we start rendering views from
		private void LayoutCards(RecyclerView.Recycler recycler, RecyclerView.State state, int startTop)
		{
			// if a card was removed (from the model) or its size changed (such that LayoutState unfortunately does not apply any longer)
			// detach it such that we are able to reinflate
			RecyclePendingChildren(recycler);

			// Cache a copy of the attached views
			if(ChildCount != 0)
			{
				for(var childIdx = 0; childIdx < ChildCount; childIdx++)
				{
					View child = GetChildAt(childIdx);
					ContentCardsLayoutParams childLayoutParams = (ContentCardsLayoutParams)child.LayoutParameters;
					int position = this.state.GetCellPosition(childLayoutParams.Row, childLayoutParams.Column);
					// A negative position marks an empty cell or one covered by another card.
					if(position >= 0)
					{
						viewCache.Put(position, child);
					}
				}

				// Temporarily detach all views/scrap them for re-use.
				// Views that are not reused will be cleared out at the end of the layout pass
				for(int index = 0; index < viewCache.Size(); index++)
				{
					DetachView(viewCache.ValueAt(index));
				}
			}

			// finite end point for rendering
			int limit = Math.Max(Height, Height + startTop);
			// Area to draw into
			int topOffset = startTop;

			Rect desiredSize = new Rect();

			// How far did we get?
			lastVisibleRow = firstRenderedRow;

			for(int rowIndex = firstRenderedRow; rowIndex < this.state.MaxNumRows && topOffset < limit; topOffset += this.state.RowHeights[rowIndex], rowIndex++)
			{
				lastVisibleRow = rowIndex;
				for(int columnIndex = 0; columnIndex < this.state.MaxNumColumns; columnIndex++)
				{
					var position = this.state.GetCellPosition(rowIndex, columnIndex);
					if(position < 0)
					{
						// this is a valid context when cells are not populated with elements, for instance
						// when a more complex cell (2x2) covers another cell that would otherwise contain an element.
						continue;
					}

					bool hadValue = false;
					View view = null;

					View cacheView = viewCache.Get(position);
					// A card spanning several cells can be reached from more than one cell.
					// addedViews ensures it is added or reattached once per pass.
					View addedView = addedViews.Get(position);

					// identify whether we need to add a view for the current column or set a potentially
					// cached view for a position.
					//
					// if a card has already been added, nothing more needs to be done (contents have not changed)
					//
					// if the layout state persisted but we had to remove (not scrap) the views for re-layout,
					// the previous copies will be cached. In that case we can directly re-use it by re-attaching
					// it such that LayoutManager.layoutDecoratedWithMargins will properly layout the child.
					if(cacheView == null && addedView == null)
					{
						// View was not added to this layout pass yet and wasn't pre-cached before 
						// inflate before we add it / which may reused another view scrapped by the recycler
						view = recycler.GetViewForPosition(position);
						AddView(view);
						addedViews.Put(position, view);
						hadValue = true;
					}
					else if(cacheView != null && addedView == null)
					{
						// If we could retrieve it from the cache, we just need to attach it again.
						// WE often scrap / detach elements
						view = cacheView;
						AttachView(view);
						viewCache.Remove(position);
						// add a record so that we don't add again
						addedViews.Put(position, view);
					}

					// potential hint: we can detect whether the item was added (bind called) 
					// hadValue == true  --> altered layout requiring re-measuring

					if(view != null)
					{
						var cardInfo = CardLookup.GetCardInfo(position);
						if(this.state.IsValidItem(cardInfo))
						{
							// setup the layout params
							var childLayoutParams = (ContentCardsLayoutParams)view.LayoutParameters;
							childLayoutParams.Row = cardInfo.RowIndex;
							childLayoutParams.Column = cardInfo.ColumnIndex;
							childLayoutParams.ColumnSpan = cardInfo.ColumnSpan;
							childLayoutParams.RowSpan = cardInfo.RowSpan;

							// Only views newly taken from the recycler get margins and are
							// measured. Reattached views keep their earlier margins and
							// measurement.
							if(hadValue)
							{
								// setup the child measure spec: width and height for a (potentially) multi-dimensional card
								int cardWidthPixels = this.state.GetColumnSpanWidth(cardInfo.ColumnIndex, cardInfo.ColumnSpan);
								int cardHeightPixels = this.state.GetRowSpanHeight(cardInfo.RowIndex, cardInfo.RowSpan);

								// set the linearlayout margin params, to avoid a MarginLayoutParams cast in the card itself
								(int leftMargin, int topMargin, int rightMargin, int bottomMargin) = CardLookup.GetCardMarginPx(position, this.state.CachedWidthPx, this.state.CachedHeightPx, this.state.CachedWidthDp, this.state.CachedHeightDp);
								childLayoutParams.LeftMargin = leftMargin;
								childLayoutParams.TopMargin = topMargin;
								childLayoutParams.RightMargin = rightMargin;
								childLayoutParams.BottomMargin = bottomMargin;

								// this can also be statically computed from the width.
								int widthSpec = RecyclerView.LayoutManager.GetChildMeasureSpec(cardWidthPixels, (int)MeasureSpecMode.Exactly, 0, childLayoutParams.Width, false);
								int heightSpec = RecyclerView.LayoutManager.GetChildMeasureSpec(cardHeightPixels, (int)MeasureSpecMode.Exactly, 0, childLayoutParams.Height, true);

								// account for potential LayoutDecoration / ItemDecorations
								// e.g. position these cards relative to dividers / requires re-measuring
								CalculateItemDecorationsForChild(view, desiredSize);
								// The exact cell size minus margins and decoration insets, so the
								// decorated card fills the cell. A 500 px cell with 8 px margins
								// on each side and no decoration measures 484.
								widthSpec = UpdateSpecWithExtra(widthSpec, childLayoutParams.LeftMargin + desiredSize.Left, childLayoutParams.RightMargin + desiredSize.Right);
								heightSpec = UpdateSpecWithExtra(heightSpec, childLayoutParams.TopMargin + desiredSize.Top, childLayoutParams.BottomMargin + desiredSize.Bottom);

								// reside
								view.Measure(widthSpec, heightSpec);
							}

							// A card starting at or below firstRenderedRow sits below startTop by
							// the rows in between. A tall card starting above it sits above
							// startTop. With firstRenderedRow 3 and a card in row 1, the top is
							// startTop minus the heights of rows 1 and 2, plus the top margin.
							int rowIndexDiff = (Math.Min(cardInfo.RowIndex, firstRenderedRow));
							int rowSpanIndexDiff = Math.Abs(cardInfo.RowIndex - firstRenderedRow);
							int direction = cardInfo.RowIndex >= firstRenderedRow ? 1 : -1;

							int top = startTop + direction * this.state.GetRowSpanHeight(rowIndexDiff, rowSpanIndexDiff) + childLayoutParams.TopMargin;
							int left = this.state.ColumnPositionOffsets[cardInfo.ColumnIndex] + childLayoutParams.LeftMargin;
							int right = left + GetDecoratedMeasuredWidth(view);
							int bottom = top + GetDecoratedMeasuredHeight(view);
							LayoutDecorated(view, left, top, right, bottom);
						}
					}
				}
			}

			// remove views that were previously rendered and for which we had a cached copy, but that we did not layout
			for(int viewIndex = 0; viewIndex < viewCache.Size(); viewIndex++)
			{
				var viewToRemove = viewCache.ValueAt(viewIndex);
				// usually scraps them, i.e. pushes them into a recyclerview pool for re-use
				recycler.RecycleView(viewToRemove);
			}
			desiredSize.Dispose();

			addedViews.Clear();
			viewCache.Clear();
		}

		private void RecyclePendingChildren(RecyclerView.Recycler recycler)
		{
			if(pendingChildIndexesToRemove.Count > 0)
			{
				// Descending order, so removing one child does not shift the indexes still to be
				// removed.
				foreach(var idxToRemove in pendingChildIndexesToRemove.OrderByDescending(idx => idx))
				{
					RemoveAndRecycleViewAt(idxToRemove, recycler);
				}
				pendingChildIndexesToRemove.Clear();
			}
		}

		private int UpdateSpecWithExtra(int spec, int startInset, int endInset)
		{
			if(startInset == 0 && endInset == 0)
			{
				return spec;
			}

			var mode = MeasureSpec.GetMode(spec);

			if(mode == MeasureSpecMode.AtMost || mode == MeasureSpecMode.Exactly)
			{
				return MeasureSpec.MakeMeasureSpec(MeasureSpec.GetSize(spec) - startInset - endInset, mode);
			}

			return spec;
		}

		/// <summary>
		/// Returns the adapter position of the card in this row that starts highest, so a card
		/// spanning down from an earlier row wins. topMostPosition holds a row index. Returns 0
		/// when the row is out of range or holds no valid card.
		/// </summary>
		private int GetUppermostPosition(int rowIndex)
		{
			int topMostPosition = int.MaxValue;
			int cellPosition = 0;

			if(rowIndex >= 0 && rowIndex < state.MaxNumRows)
			{
				for(int columnIndex = 0; columnIndex < state.MaxNumColumns; columnIndex++)
				{
					int position = state.GetCellPosition(rowIndex, columnIndex);
					var cardInfo = CardLookup.GetCardInfo(position);
					if(state.IsValidItem(cardInfo))
					{
						if(cardInfo.RowIndex < topMostPosition)
						{
							topMostPosition = cardInfo.RowIndex;
							cellPosition = position;
						}
					}
				}
			}
			return cellPosition;
		}

		/// <summary>
		/// Sets uppermostVisiblePosition, then moves firstRenderedRow up to that card's starting
		/// row and lowers top by each row's height, so a spanning card is laid out from its own
		/// top.
		/// </summary>
		private int AdjustFirstRenderedRowForUppermostPosition(int top)
		{
			// adjust the firstRenderedRow if necessary to use a valid row
			uppermostVisiblePosition = GetUppermostPosition(firstRenderedRow);

			var adjustedTop = top;
			// cater in the case where we need to adjust rows to render the top card
			var uppermostCardInfo = CardLookup.GetCardInfo(uppermostVisiblePosition);
			if(state.IsValidItem(uppermostCardInfo))
			{
				while(firstRenderedRow > 0 && firstRenderedRow > uppermostCardInfo.RowIndex)
				{
					DecrementFirstRenderedRow();
					adjustedTop -= state.RowHeights[firstRenderedRow];
				}
			}
			return adjustedTop;
		}

		private int GetTop(View view)
		{
			// Includes DecorView and top margin deduction
			ContentCardsLayoutParams lp = (ContentCardsLayoutParams)view.LayoutParameters;
			// Subtracting the top margin gives the row top, matching LayoutCards, which adds
			// TopMargin when placing a child.
			return GetDecoratedTop(view) - lp.TopMargin;
		}

		private void AddCardsToPrefetchRegistry(ILayoutPrefetchRegistry layoutPrefetchRegistry, int rowIndex, int pixelDistance)
		{
			for(int columnIndex = 0; columnIndex < state.MaxNumColumns; columnIndex++)
			{
				int position = state.GetCellPosition(rowIndex, columnIndex);
				var cardInfo = CardLookup.GetCardInfo(position);
				// We only want to add cards by top-left corner, to avoid pre-processing complex cards more than once
				if(state.IsValidItem(cardInfo) && cardInfo.RowIndex == rowIndex)
				{
					layoutPrefetchRegistry.AddPosition(position, pixelDistance);
				}
			}
		}

		private void Log(string message)
		{
			Logger.Instance.LogMessage(nameof(ContentCardsLayoutManager), LoggingLevel.Information, $"{Name}: {message}");
		}

		#endregion
	}
}
