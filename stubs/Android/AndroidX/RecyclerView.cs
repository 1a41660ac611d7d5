// Stand-in for the AndroidX RecyclerView binding (AndroidX.RecyclerView.Widget): a RecyclerView keeps its adapter,
// layout manager, decorations, scroll listeners and view pool; at each layout pass the layout manager places the
// children, which its Recycler gets from the adapter (a scrapped or pooled view holder, else a new one, then bound).
// Linear and grid layout managers stack rows from the first position down to the bottom edge.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    [Register("androidx/recyclerview/widget/RecyclerView")]
    public class RecyclerView : ViewGroup
    {
        private readonly List<ItemDecoration> decorations = new List<ItemDecoration>();
        private readonly List<OnScrollListener> scrollListeners = new List<OnScrollListener>();
        private Adapter adapter;
        private LayoutManager layoutManager;
        private RecycledViewPool pool = new RecycledViewPool();

        public RecyclerView(Context context) : this(context, null)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            RecyclerValue = new Recycler(this);
        }

        public bool HasFixedSize { get; set; }

        /// <summary>The recycler the layout manager takes its views from.</summary>
        internal Recycler RecyclerValue { get; }

        internal IReadOnlyList<OnScrollListener> ScrollListeners => scrollListeners;

        public Adapter GetAdapter() => adapter;

        public void SetAdapter(Adapter newAdapter)
        {
            var old = adapter;
            old?.RecyclerViews.Remove(this);
            RemoveAllViews();
            adapter = newAdapter;
            newAdapter?.RecyclerViews.Add(this);
            layoutManager?.OnAdapterChanged(old, newAdapter);
            RequestLayout();
        }

        public LayoutManager GetLayoutManager() => layoutManager;

        public void SetLayoutManager(LayoutManager layout)
        {
            RemoveAllViews();
            layoutManager = layout;
            if (layout != null)
            {
                layout.RecyclerView = this;
            }

            RequestLayout();
        }

        public RecycledViewPool GetRecycledViewPool() => pool;

        public void SetRecycledViewPool(RecycledViewPool recycledViewPool) => pool = recycledViewPool ?? new RecycledViewPool();

        public void AddItemDecoration(ItemDecoration decor) => decorations.Add(decor);

        public void AddOnScrollListener(OnScrollListener listener) => scrollListeners.Add(listener);

        public void RemoveOnScrollListener(OnScrollListener listener) => scrollListeners.Remove(listener);

        public ViewHolder GetChildViewHolder(View child) => ViewHolder.Of(child);

        public int GetChildAdapterPosition(View child) => ViewHolder.Of(child)?.AdapterPosition ?? -1;

        public void ScrollToPosition(int position) => layoutManager?.ScrollToPosition(position);

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (adapter != null && layoutManager != null)
            {
                layoutManager.OnLayoutChildren(RecyclerValue, new State(adapter.ItemCount));
                RecyclerValue.RecycleScrap();
            }
        }

        internal Rect GetItemDecorInsets(View child)
        {
            var insets = new Rect();
            foreach (var decoration in decorations)
            {
                var offsets = new Rect();
                decoration.GetItemOffsets(offsets, child, this, new State(adapter?.ItemCount ?? 0));
                insets.Set(insets.Left + offsets.Left, insets.Top + offsets.Top, insets.Right + offsets.Right, insets.Bottom + offsets.Bottom);
            }

            return insets;
        }

        internal void AddChild(View child, int index) => AddViewInLayout(child, index, child.LayoutParameters, true);

        public abstract class Adapter : Java.Lang.Object
        {
            internal List<RecyclerView> RecyclerViews { get; } = new List<RecyclerView>();

            public bool HasStableIds { get; set; }

            public abstract int ItemCount { get; }

            public virtual int GetItemViewType(int position) => 0;

            public virtual long GetItemId(int position) => -1;

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual void OnViewRecycled(Java.Lang.Object holder)
            {
            }

            public ViewHolder CreateViewHolder(ViewGroup parent, int viewType)
            {
                var holder = OnCreateViewHolder(parent, viewType);
                holder.ItemViewType = viewType;
                return holder;
            }

            public void BindViewHolder(ViewHolder holder, int position)
            {
                holder.AdapterPosition = position;
                OnBindViewHolder(holder, position);
            }

            public void NotifyDataSetChanged() => Notify(manager => manager.OnItemsChanged(manager.RecyclerView));

            public void NotifyItemInserted(int position) => NotifyItemRangeInserted(position, 1);

            /// <summary>
            /// Notify marks every view holder shown or scrapped as stale, so the next layout binds
            /// all of them again, whereas RecyclerView binds again only the items in the changed
            /// range.
            /// </summary>
            public void NotifyItemChanged(int position) => Notify(manager => manager.OnItemsUpdated(manager.RecyclerView, position, 1));

            public void NotifyItemRangeInserted(int positionStart, int itemCount) => Notify(manager => manager.OnItemsAdded(manager.RecyclerView, positionStart, itemCount));

            public void NotifyItemRemoved(int position) => Notify(manager => manager.OnItemsRemoved(manager.RecyclerView, position, 1));

            public void NotifyItemMoved(int fromPosition, int toPosition) => Notify(manager => manager.OnItemsMoved(manager.RecyclerView, fromPosition, toPosition, 1));

            private void Notify(Action<LayoutManager> tell)
            {
                foreach (var recyclerView in RecyclerViews.ToList())
                {
                    recyclerView.RecyclerValue.Invalidate();
                    if (recyclerView.layoutManager != null)
                    {
                        tell(recyclerView.layoutManager);
                    }

                    recyclerView.RequestLayout();
                }
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            private static readonly ConditionalWeakTable<View, ViewHolder> Holders = new ConditionalWeakTable<View, ViewHolder>();

            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new ArgumentNullException(nameof(itemView));
                Holders.AddOrUpdate(itemView, this);
            }

            public View ItemView { get; }

            public int AdapterPosition { get; internal set; } = -1;

            /// <summary>
            /// Always equal to AdapterPosition here; in RecyclerView the layout position can differ
            /// from the adapter position while adapter changes are not yet laid out.
            /// </summary>
            public int LayoutPosition => AdapterPosition;

            public int ItemViewType { get; internal set; }

            internal static ViewHolder Of(View view) => view != null && Holders.TryGetValue(view, out var holder) ? holder : null;
        }

        public new class LayoutParams : MarginLayoutParams
        {
            /// <summary>
            /// Ignores attrs and gives wrap_content in both directions with no margins, unlike
            /// RecyclerView.LayoutParams, which reads the width, height and margins from the layout
            /// attributes.
            /// </summary>
            public LayoutParams(Context c, IAttributeSet attrs) : base(WrapContent, WrapContent)
            {
            }

            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(MarginLayoutParams source) : base(source)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            public LayoutParams(LayoutParams source) : base((MarginLayoutParams)source)
            {
            }
        }

        public sealed class State : Java.Lang.Object
        {
            internal State(int itemCount)
            {
                ItemCount = itemCount;
            }

            public int ItemCount { get; }
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state)
            {
                outRect.Set(0, 0, 0, 0);
            }
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
            }

            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState)
            {
            }
        }

        public class RecycledViewPool : Java.Lang.Object
        {
            private const int DefaultMax = 5;
            private readonly Dictionary<int, int> maxByType = new Dictionary<int, int>();
            private readonly Dictionary<int, Stack<ViewHolder>> heldByType = new Dictionary<int, Stack<ViewHolder>>();

            public void SetMaxRecycledViews(int viewType, int max)
            {
                maxByType[viewType] = max;
                var held = Held(viewType);
                while (held.Count > max)
                {
                    held.Pop();
                }
            }

            public ViewHolder GetRecycledView(int viewType)
            {
                var held = Held(viewType);
                return held.Count > 0 ? held.Pop() : null;
            }

            public void PutRecycledView(ViewHolder scrap)
            {
                var held = Held(scrap.ItemViewType);
                if (held.Count < (maxByType.TryGetValue(scrap.ItemViewType, out var max) ? max : DefaultMax))
                {
                    scrap.AdapterPosition = -1;
                    held.Push(scrap);
                }
            }

            public void Clear() => heldByType.Clear();

            private Stack<ViewHolder> Held(int viewType) => heldByType.TryGetValue(viewType, out var held) ? held : heldByType[viewType] = new Stack<ViewHolder>();
        }

        public sealed class Recycler : Java.Lang.Object
        {
            private readonly RecyclerView recyclerView;
            private readonly List<ViewHolder> scrap = new List<ViewHolder>();
            private readonly HashSet<ViewHolder> stale = new HashSet<ViewHolder>();

            internal Recycler(RecyclerView recyclerView)
            {
                this.recyclerView = recyclerView;
            }

            /// <summary>The view for an adapter position: a scrapped one still showing it, else a pooled or new view holder bound to it.</summary>
            public View GetViewForPosition(int position)
            {
                var adapter = recyclerView.adapter;
                var viewType = adapter.GetItemViewType(position);
                var holder = scrap.FirstOrDefault(held => held.AdapterPosition == position && held.ItemViewType == viewType);
                if (holder != null)
                {
                    scrap.Remove(holder);
                    if (stale.Remove(holder))
                    {
                        adapter.BindViewHolder(holder, position);
                    }

                    return holder.ItemView;
                }

                holder = recyclerView.pool.GetRecycledView(viewType) ?? adapter.CreateViewHolder(recyclerView, viewType);
                adapter.BindViewHolder(holder, position);
                return holder.ItemView;
            }

            public void RecycleView(View view)
            {
                var holder = ViewHolder.Of(view);
                if (view.Parent is ViewGroup parent)
                {
                    parent.RemoveViewInLayout(view);
                }

                scrap.Remove(holder);
                if (holder != null)
                {
                    stale.Remove(holder);
                    recyclerView.adapter?.OnViewRecycled(holder);
                    recyclerView.pool.PutRecycledView(holder);
                }
            }

            /// <summary>After a data change: the views showing now are bound again when next laid out.</summary>
            internal void Invalidate()
            {
                stale.UnionWith(scrap);
                for (var index = 0; index < recyclerView.ChildCount; index++)
                {
                    if (ViewHolder.Of(recyclerView.GetChildAt(index)) is ViewHolder holder)
                    {
                        stale.Add(holder);
                    }
                }
            }

            internal void Scrap(View view)
            {
                var holder = ViewHolder.Of(view);
                if (holder != null)
                {
                    scrap.Add(holder);
                }
            }

            internal void RecycleScrap()
            {
                foreach (var holder in scrap.ToList())
                {
                    RecycleView(holder.ItemView);
                }
            }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            protected LayoutManager()
            {
            }

            protected LayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public interface ILayoutPrefetchRegistry : IJavaObject
            {
                void AddPosition(int layoutPosition, int pixelDistance);
            }

            internal RecyclerView RecyclerView { get; set; }

            public int ItemCount => RecyclerView?.adapter?.ItemCount ?? 0;

            public int Width => RecyclerView?.Width ?? 0;

            public int Height => RecyclerView?.Height ?? 0;

            public int PaddingTop => RecyclerView?.PaddingTop ?? 0;

            public int PaddingBottom => RecyclerView?.PaddingBottom ?? 0;

            public int ChildCount => RecyclerView?.ChildCount ?? 0;

            public View GetChildAt(int index) => RecyclerView?.GetChildAt(index);

            public abstract LayoutParams GenerateDefaultLayoutParams();

            public virtual LayoutParams GenerateLayoutParams(Context c, IAttributeSet attrs) => new LayoutParams(c, attrs);

            public virtual LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams lp)
            {
                return lp is MarginLayoutParams margins ? new LayoutParams(margins) : new LayoutParams(lp);
            }

            public virtual bool CheckLayoutParams(LayoutParams lp) => lp != null;

            public virtual void OnLayoutChildren(Recycler recycler, State state)
            {
            }

            public virtual void OnAdapterChanged(Adapter oldAdapter, Adapter newAdapter)
            {
            }

            public virtual void OnItemsAdded(RecyclerView recyclerView, int positionStart, int itemCount)
            {
            }

            public virtual void OnItemsRemoved(RecyclerView recyclerView, int positionStart, int itemCount)
            {
            }

            public virtual void OnItemsMoved(RecyclerView recyclerView, int from, int to, int itemCount)
            {
            }

            public virtual void OnItemsChanged(RecyclerView recyclerView)
            {
            }

            public virtual void OnItemsUpdated(RecyclerView recyclerView, int positionStart, int itemCount)
            {
            }

            public virtual bool SupportsPredictiveItemAnimations() => false;

            public virtual bool CanScrollHorizontally() => false;

            public virtual bool CanScrollVertically() => false;

            public virtual int ScrollVerticallyBy(int dy, Recycler recycler, State state) => 0;

            public virtual void ScrollToPosition(int position)
            {
            }

            public virtual int ComputeVerticalScrollExtent(State state) => 0;

            public virtual int ComputeVerticalScrollOffset(State state) => 0;

            public virtual int ComputeVerticalScrollRange(State state) => 0;

            public virtual void CollectAdjacentPrefetchPositions(int dx, int dy, State state, ILayoutPrefetchRegistry layoutPrefetchRegistry)
            {
            }

            public void RequestLayout() => RecyclerView?.RequestLayout();

            public void AddView(View child)
            {
                if (!(child.LayoutParameters is LayoutParams lp && CheckLayoutParams(lp)))
                {
                    child.LayoutParameters = child.LayoutParameters == null ? GenerateDefaultLayoutParams() : GenerateLayoutParams(child.LayoutParameters);
                }

                if (child.Parent != RecyclerView)
                {
                    RecyclerView.AddChild(child, -1);
                }
            }

            /// <summary>Puts back a child taken off with DetachView.</summary>
            public void AttachView(View child) => AddView(child);

            public void DetachView(View child) => RecyclerView.RemoveViewInLayout(child);

            public void DetachAndScrapAttachedViews(Recycler recycler)
            {
                for (var index = ChildCount - 1; index >= 0; index--)
                {
                    var child = GetChildAt(index);
                    RecyclerView.RemoveViewInLayout(child);
                    recycler.Scrap(child);
                }
            }

            public void RemoveAndRecycleViewAt(int index, Recycler recycler) => recycler.RecycleView(GetChildAt(index));

            public View FindViewByPosition(int position)
            {
                for (var index = 0; index < ChildCount; index++)
                {
                    var child = GetChildAt(index);
                    if (ViewHolder.Of(child)?.LayoutPosition == position)
                    {
                        return child;
                    }
                }

                return null;
            }

            public void OffsetChildrenVertical(int dy)
            {
                for (var index = 0; index < ChildCount; index++)
                {
                    GetChildAt(index).OffsetTopAndBottom(dy);
                }
            }

            /// <summary>Lays the child out in the given bounds, less its decorations' insets.</summary>
            public void LayoutDecorated(View child, int left, int top, int right, int bottom)
            {
                var insets = RecyclerView.GetItemDecorInsets(child);
                child.Layout(left + insets.Left, top + insets.Top, right - insets.Right, bottom - insets.Bottom);
            }

            public void CalculateItemDecorationsForChild(View child, Rect outRect)
            {
                var insets = RecyclerView.GetItemDecorInsets(child);
                outRect.Set(insets.Left, insets.Top, insets.Right, insets.Bottom);
            }

            public int GetDecoratedTop(View child) => child.Top - RecyclerView.GetItemDecorInsets(child).Top;

            public int GetDecoratedMeasuredWidth(View child)
            {
                var insets = RecyclerView.GetItemDecorInsets(child);
                return child.MeasuredWidth + insets.Left + insets.Right;
            }

            public int GetDecoratedMeasuredHeight(View child)
            {
                var insets = RecyclerView.GetItemDecorInsets(child);
                return child.MeasuredHeight + insets.Top + insets.Bottom;
            }

            public static int GetChildMeasureSpec(int parentSize, int parentMode, int padding, int childDimension, bool canScroll)
            {
                var size = Math.Max(0, parentSize - padding);
                if (childDimension >= 0)
                {
                    return View.MeasureSpec.MakeMeasureSpec(childDimension, MeasureSpecMode.Exactly);
                }

                if (canScroll || childDimension == ViewGroup.LayoutParams.WrapContent)
                {
                    return View.MeasureSpec.MakeMeasureSpec(size, canScroll ? MeasureSpecMode.Unspecified : MeasureSpecMode.AtMost);
                }

                return View.MeasureSpec.MakeMeasureSpec(size, (MeasureSpecMode)parentMode);
            }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Vertical = 1;

        private int firstPosition;

        public LinearLayoutManager(Context context) : this(context, Vertical, false)
        {
        }

        /// <summary>
        /// reverseLayout is ignored and the orientation is only stored, so items are always stacked
        /// top to bottom, whereas LinearLayoutManager lays them out horizontally or from the end
        /// when asked.
        /// </summary>
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
        }

        protected LinearLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int Orientation { get; }

        protected virtual int Columns => 1;

        public override RecyclerView.LayoutParams GenerateDefaultLayoutParams()
        {
            return new RecyclerView.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
        }

        /// <summary>
        /// Answers true whatever the orientation, unlike LinearLayoutManager, which scrolls
        /// vertically only in vertical orientation; ScrollVerticallyBy and the
        /// ComputeVerticalScroll methods keep the base answers of 0 here, so nothing scrolls and no
        /// scroll range is reported.
        /// </summary>
        public override bool CanScrollVertically() => true;

        /// <summary>
        /// Puts the row holding the position at the top: position 7 with 3 columns starts the
        /// layout at 6. LinearLayoutManager instead scrolls only as far as needed to show the item.
        /// </summary>
        public override void ScrollToPosition(int position)
        {
            firstPosition = Math.Max(0, position - position % Columns);
            RequestLayout();
        }

        public int FindFirstVisibleItemPosition() => ChildCount == 0 ? -1 : firstPosition;

        /// <summary>
        /// Same as the first visible position here, whereas LinearLayoutManager skips a first item
        /// that is only partly shown.
        /// </summary>
        public int FindFirstCompletelyVisibleItemPosition() => FindFirstVisibleItemPosition();

        /// <summary>Rows of Columns equal cells, from the first position down until the bottom edge.</summary>
        public override void OnLayoutChildren(RecyclerView.Recycler recycler, RecyclerView.State state)
        {
            DetachAndScrapAttachedViews(recycler);
            firstPosition = Math.Min(firstPosition, Math.Max(0, state.ItemCount - 1));
            var cellWidth = Width / Math.Max(1, Columns);
            var top = PaddingTop;
            for (var position = firstPosition; position < state.ItemCount && top < Height; position += Columns)
            {
                var rowHeight = 0;
                for (var column = 0; column < Columns && position + column < state.ItemCount; column++)
                {
                    var child = recycler.GetViewForPosition(position + column);
                    AddView(child);
                    var lp = child.LayoutParameters;
                    child.Measure(
                        GetChildMeasureSpec(cellWidth, (int)MeasureSpecMode.Exactly, 0, lp.Width, false),
                        GetChildMeasureSpec(Height, (int)MeasureSpecMode.Exactly, 0, lp.Height, true));
                    LayoutDecorated(child, column * cellWidth, top, (column + 1) * cellWidth, top + GetDecoratedMeasuredHeight(child));
                    rowHeight = Math.Max(rowHeight, GetDecoratedMeasuredHeight(child));
                }

                top += Math.Max(1, rowHeight);
            }
        }
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context)
        {
            SpanCount = spanCount;
        }

        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout)
        {
            SpanCount = spanCount;
        }

        protected GridLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int SpanCount { get; set; } = 1;

        protected override int Columns => SpanCount;

        public abstract class SpanSizeLookup : Java.Lang.Object
        {
            public abstract int GetSpanSize(int position);
        }
    }
}
