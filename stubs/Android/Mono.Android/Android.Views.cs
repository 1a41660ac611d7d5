// Stand-in for the Android.Views namespace of Mono.Android: views keep their state (id, visibility, parent and
// children, tag, layout params, bounds, handlers); the layout and menu XML readers are the device's
// (LayoutInflater.LayoutReader, MenuInflater.MenuReader).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        CenterVertical = 16,
        Center = 17
    }

    [Flags]
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        PointerDown = 5,
        PointerUp = 6
    }

    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x400,
        TranslucentStatus = 0x4000000,
        DrawsSystemBarBackgrounds = unchecked((int)0x80000000)
    }

    [Flags]
    public enum WindowFeatures
    {
        NoTitle = 1
    }

    [Flags]
    public enum SystemUiFlags
    {
        Visible = 0,
        LightStatusBar = 0x2000
    }

    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 0x40000000,
        AtMost = unchecked((int)0x80000000)
    }

    public interface IViewParent : IJavaObject
    {
        IViewParent Parent { get; }
    }

    public class View : Java.Lang.Object
    {
        private readonly Dictionary<int, Java.Lang.Object> keyedTags = new Dictionary<int, Java.Lang.Object>();
        private ViewStates visibility;
        private ViewTreeObserver viewTreeObserver;
        private Binder windowToken;

        public View(Context context)
        {
            Context = context;
        }

        /// <summary>
        /// The attrs, defStyleAttr and defStyleRes arguments are ignored in this stub, unlike
        /// Android, where the view reads its XML attributes and default style from them; only the
        /// context is kept.
        /// </summary>
        public View(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context)
        {
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler Click;

        public event EventHandler<LongClickEventArgs> LongClick;

        public event EventHandler<TouchEventArgs> Touch;

        public event EventHandler<LayoutChangeEventArgs> LayoutChange;

        public interface IOnClickListener : IJavaObject
        {
            void OnClick(View v);
        }

        public interface IOnTouchListener : IJavaObject
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public Context Context { get; }

        public virtual int Id { get; set; } = -1;

        public virtual ViewStates Visibility
        {
            get => visibility;
            set => visibility = value;
        }

        public IViewParent Parent { get; internal set; }

        public Java.Lang.Object Tag { get; set; }

        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }

        public int Left { get; private set; }

        public int Top { get; private set; }

        public int Right { get; private set; }

        public int Bottom { get; private set; }

        public int Width => Right - Left;

        public int Height => Bottom - Top;

        public int MeasuredWidth { get; private set; }

        public int MeasuredHeight { get; private set; }

        public bool IsLaidOut { get; private set; }

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public int ScrollX { get; set; }

        public int ScrollY { get; set; }

        public float Alpha { get; set; } = 1f;

        public virtual bool Enabled { get; set; } = true;

        public bool Focusable { get; set; }

        public bool FocusableInTouchMode { get; set; }

        public bool KeepScreenOn { get; set; }

        public bool IsFocused { get; private set; }

        public bool VerticalScrollBarEnabled { get; set; } = true;

        public bool HorizontalScrollBarEnabled { get; set; } = true;

        public Drawable Background { get; set; }

        public StatusBarVisibility SystemUiVisibility { get; set; }

        public bool IsAttachedToWindow { get; private set; }

        public IBinder WindowToken => IsAttachedToWindow ? RootView.windowToken ??= new Binder() : null;

        public View RootView => Parent is View parent ? parent.RootView : this;

        public ViewTreeObserver ViewTreeObserver => RootView == this ? viewTreeObserver ??= new ViewTreeObserver() : RootView.ViewTreeObserver;

        /// <summary>The click listener set with SetOnClickListener, if any.</summary>
        public IOnClickListener OnClickListener { get; private set; }

        /// <summary>Whether a tap on the view reaches a handler (for the device).</summary>
        internal bool HasClickHandler => OnClickListener != null || Click != null;

        public T FindViewById<T>(int id) where T : View => FindViewTraversal(id) as T;

        public View FindViewById(int id) => FindViewTraversal(id);

        protected internal virtual View FindViewTraversal(int id) => id == Id ? this : null;

        public Java.Lang.Object GetTag(int key) => keyedTags.TryGetValue(key, out var tag) ? tag : null;

        public void SetTag(int key, Java.Lang.Object tag) => keyedTags[key] = tag;

        public void SetOnClickListener(IOnClickListener listener) => OnClickListener = listener;

        /// <summary>
        /// Unlike Android, this stub does not take focus away from a view that held it before, so
        /// several views can report IsFocused at once, and visibility and Enabled are not checked.
        /// </summary>
        public bool RequestFocus() => IsFocused = Focusable || FocusableInTouchMode;

        public void ClearFocus() => IsFocused = false;

        public float GetY() => Top;

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        /// <summary>A tap: the click listener and the Click handlers run; false if the view is not clickable.</summary>
        public bool PerformClick()
        {
            if (OnClickListener == null && Click == null)
            {
                return false;
            }

            OnClickListener?.OnClick(this);
            Click?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public bool PerformLongClick()
        {
            var args = new LongClickEventArgs(true);
            LongClick?.Invoke(this, args);
            return LongClick != null && args.Handled;
        }

        /// <summary>A touch reaching the view: the Touch handlers get it first.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            // Only the Touch handlers see the event in this stub; Android's dispatchTouchEvent
            // passes an unhandled event on to onTouchEvent, where a tap can become a click, and a
            // ViewGroup offers it to its children first, which this stub's ViewGroup does not do.
            if (Touch == null)
            {
                return false;
            }

            var args = new TouchEventArgs(true, e);
            Touch(this, args);
            return args.Handled;
        }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(DefaultSize(widthMeasureSpec), DefaultSize(heightMeasureSpec));
        }

        /// <summary>As Android's getDefaultSize with no minimum: the spec's size, or 0 when unspecified.</summary>
        private static int DefaultSize(int measureSpec)
        {
            return MeasureSpec.GetMode(measureSpec) == MeasureSpecMode.Unspecified ? 0 : MeasureSpec.GetSize(measureSpec);
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        public void Layout(int l, int t, int r, int b)
        {
            var old = (Left, Top, Right, Bottom);
            var changed = old != (l, t, r, b);
            (Left, Top, Right, Bottom) = (l, t, r, b);
            IsLaidOut = true;
            OnLayout(changed, l, t, r, b);
            if (changed)
            {
                LayoutChange?.Invoke(this, new LayoutChangeEventArgs(this, l, t, r, b, old.Left, old.Top, old.Right, old.Bottom));
            }
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        public void OffsetTopAndBottom(int offset)
        {
            Top += offset;
            Bottom += offset;
        }

        public void RequestLayout()
        {
            // In this stub only this view is marked as needing layout; Android's requestLayout
            // also asks each parent up the tree for a layout and schedules a new layout pass.
            IsLaidOut = false;
        }

        public void GetLocationOnScreen(int[] outLocation)
        {
            var x = Left - ScrollX;
            var y = Top - ScrollY;
            for (var parent = Parent as View; parent != null; parent = parent.Parent as View)
            {
                x += parent.Left - parent.ScrollX;
                y += parent.Top - parent.ScrollY;
            }

            outLocation[0] = x;
            outLocation[1] = y;
        }

        public void GetWindowVisibleDisplayFrame(Rect outRect)
        {
            // This stub always gives the whole display, 0,0 to the metrics' width and height;
            // Android leaves out the areas covered by system decorations such as the status bar
            // and the soft keyboard.
            var metrics = Context.Resources.DisplayMetrics;
            outRect.Set(0, 0, metrics.WidthPixels, metrics.HeightPixels);
        }

        public bool Post(Action action) => new Handler(Looper.MainLooper).Post(action);

        public bool PostDelayed(Action action, long delayMillis) => new Handler(Looper.MainLooper).PostDelayed(action, delayMillis);

        /// <summary>
        /// Draw paints nothing in this stub, unlike Android, where it draws the background, calls
        /// onDraw and then draws the children.
        /// </summary>
        public virtual void Draw(Canvas canvas)
        {
        }

        /// <summary>Called as the view joins (true) or leaves (false) an attached window; the device and ViewGroup call it.</summary>
        internal virtual void DispatchAttached(bool attached)
        {
            if (IsAttachedToWindow == attached)
            {
                return;
            }

            IsAttachedToWindow = attached;
            if (attached)
            {
                OnAttachedToWindow();
            }
            else
            {
                OnDetachedFromWindow();
            }
        }

        protected internal virtual void OnAttachedToWindow()
        {
        }

        protected internal virtual void OnDetachedFromWindow()
        {
        }

        public static class MeasureSpec
        {
            private const int ModeMask = 0x3 << 30;

            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int)mode & ModeMask);

            public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;

            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }

        public class LayoutChangeEventArgs : EventArgs
        {
            public LayoutChangeEventArgs(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
            {
                V = v;
                (Left, Top, Right, Bottom) = (left, top, right, bottom);
                (OldLeft, OldTop, OldRight, OldBottom) = (oldLeft, oldTop, oldRight, oldBottom);
            }

            public View V { get; }

            public int Left { get; }

            public int Top { get; }

            public int Right { get; }

            public int Bottom { get; }

            public int OldLeft { get; }

            public int OldTop { get; }

            public int OldRight { get; }

            public int OldBottom { get; }
        }
    }

    public class ViewGroup : View, IViewParent
    {
        private readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        IViewParent IViewParent.Parent => Parent;

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public void AddView(View child) => AddView(child, -1, child.LayoutParameters);

        public void AddView(View child, int index) => AddView(child, index, child.LayoutParameters);

        public void AddView(View child, ViewGroup.LayoutParams @params) => AddView(child, -1, @params);

        public virtual void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            AddViewInLayout(child, index, @params, false);
            RequestLayout();
        }

        protected bool AddViewInLayout(View child, int index, ViewGroup.LayoutParams @params, bool preventRequestLayout)
        {
            // Android throws Java.Lang.IllegalStateException with this message; this stub throws
            // InvalidOperationException, so catch blocks written for one do not catch the other.
            if (child.Parent != null)
            {
                throw new InvalidOperationException("The specified child already has a parent. You must call RemoveView() on the child's parent first.");
            }

            child.LayoutParameters = @params ?? GenerateDefaultLayoutParams();
            // In this stub an index past the end appends the child, as a negative index does in
            // both; Android throws IndexOutOfBoundsException when the index is greater than the
            // child count.
            children.Insert(index < 0 || index > children.Count ? children.Count : index, child);
            child.Parent = this;
            child.DispatchAttached(IsAttachedToWindow);
            return true;
        }

        public virtual void RemoveView(View view)
        {
            if (RemoveViewInLayout(view))
            {
                RequestLayout();
            }
        }

        /// <summary>Removes a child while laying out, without asking for another layout.</summary>
        public bool RemoveViewInLayout(View view)
        {
            if (!children.Remove(view))
            {
                return false;
            }

            view.Parent = null;
            view.DispatchAttached(false);
            return true;
        }

        public virtual void RemoveAllViews()
        {
            foreach (var child in children.ToList())
            {
                RemoveView(child);
            }
        }

        protected virtual ViewGroup.LayoutParams GenerateDefaultLayoutParams()
        {
            return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        }

        protected internal override View FindViewTraversal(int id)
        {
            return base.FindViewTraversal(id) ?? children.Select(child => child.FindViewTraversal(id)).FirstOrDefault(found => found != null);
        }

        internal override void DispatchAttached(bool attached)
        {
            base.DispatchAttached(attached);
            foreach (var child in children.ToList())
            {
                child.DispatchAttached(attached);
            }
        }

        public static int GetChildMeasureSpec(int spec, int padding, int childDimension)
        {
            var size = Math.Max(0, MeasureSpec.GetSize(spec) - padding);
            var mode = MeasureSpec.GetMode(spec);
            if (childDimension >= 0)
            {
                return MeasureSpec.MakeMeasureSpec(childDimension, MeasureSpecMode.Exactly);
            }

            if (childDimension == LayoutParams.MatchParent)
            {
                return MeasureSpec.MakeMeasureSpec(size, mode);
            }

            return MeasureSpec.MakeMeasureSpec(size, mode == MeasureSpecMode.Unspecified ? MeasureSpecMode.Unspecified : MeasureSpecMode.AtMost);
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source) : this(source.Width, source.Height)
            {
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams margins)
                {
                    SetMargins(margins.LeftMargin, margins.TopMargin, margins.RightMargin, margins.BottomMargin);
                }
            }

            public int LeftMargin { get; set; }

            public int TopMargin { get; set; }

            public int RightMargin { get; set; }

            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                (LeftMargin, TopMargin, RightMargin, BottomMargin) = (left, top, right, bottom);
            }
        }
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
        private readonly List<IOnScrollChangedListener> scrollChangedListeners = new List<IOnScrollChangedListener>();

        public interface IOnScrollChangedListener : IJavaObject
        {
            void OnScrollChanged();
        }

        public void AddOnScrollChangedListener(IOnScrollChangedListener listener) => scrollChangedListeners.Add(listener);

        public void RemoveOnScrollChangedListener(IOnScrollChangedListener listener) => scrollChangedListeners.Remove(listener);

        /// <summary>Tells the listeners that something in the window scrolled.</summary>
        public void DispatchOnScrollChanged()
        {
            foreach (var listener in scrollChangedListeners.ToList())
            {
                listener.OnScrollChanged();
            }
        }
    }

    public class MotionEvent : Java.Lang.Object
    {
        private readonly float x;
        private readonly float y;

        public MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            this.x = x;
            this.y = y;
        }

        public MotionEventActions Action { get; }

        public float GetX() => x;

        public float GetY() => y;
    }

    public class ContextThemeWrapper : ContextWrapper
    {
        private Content.Res.Resources.Theme theme;
        private int themeResId;

        public ContextThemeWrapper(Context @base, int themeResId) : base(@base)
        {
            this.themeResId = themeResId;
        }

        public override Content.Res.Resources.Theme Theme
        {
            get
            {
                if (theme == null)
                {
                    theme = Resources.NewTheme();
                    theme.StyleResourceId = themeResId;
                }

                return theme;
            }
        }

        public virtual void SetTheme(int resid)
        {
            themeResId = resid;
            Theme.StyleResourceId = resid;
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        private LayoutInflater(Context context)
        {
            Context = context;
        }

        /// <summary>Builds the view tree of a layout resource (the device's reader of src/Resources/layout/*.xml).</summary>
        public static Func<Context, int, View> LayoutReader { get; set; }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var reader = LayoutReader ?? throw new InvalidOperationException("No layout reader to inflate layout 0x" + resource.ToString("x"));
            var view = reader(Context, resource);
            // Unlike Android, a root passed with attachToRoot false gives the view no layout
            // params from the root's generateLayoutParams. When the view is attached, it is added
            // with its own params, not the ones the root would generate.
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }

            return view;
        }
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }

        string TitleFormatted { get; }

        bool IsVisible { get; }

        IMenuItem SetVisible(bool visible);
    }

    public interface IMenu : IJavaObject
    {
        int Size();

        IMenuItem GetItem(int index);

        IMenuItem Add(int groupId, int itemId, int order, string title);

        IMenuItem FindItem(int id);
    }

    /// <summary>A menu's items, in order.</summary>
    public class Menu : Java.Lang.Object, IMenu
    {
        private readonly List<Item> items = new List<Item>();

        public int Size() => items.Count;

        public IMenuItem GetItem(int index) => items[index];

        /// <summary>
        /// groupId and order are ignored in this stub: items keep the order they were added in,
        /// while Android sorts menu items by order and tracks their group.
        /// </summary>
        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new Item(itemId, title);
            items.Add(item);
            return item;
        }

        public IMenuItem FindItem(int id) => items.FirstOrDefault(item => item.ItemId == id);

        private sealed class Item : Java.Lang.Object, IMenuItem
        {
            public Item(int itemId, string title)
            {
                ItemId = itemId;
                TitleFormatted = title;
            }

            public int ItemId { get; }

            public string TitleFormatted { get; }

            public bool IsVisible { get; private set; } = true;

            public IMenuItem SetVisible(bool visible)
            {
                IsVisible = visible;
                return this;
            }
        }
    }

    public class MenuInflater : Java.Lang.Object
    {
        private readonly Context context;

        public MenuInflater(Context context)
        {
            this.context = context;
        }

        /// <summary>Adds a menu resource's items to a menu (the device's reader of src/Resources/menu/*.xml).</summary>
        public static Action<Context, int, IMenu> MenuReader { get; set; }

        public void Inflate(int menuRes, IMenu menu)
        {
            var reader = MenuReader ?? throw new InvalidOperationException("No menu reader to inflate menu 0x" + menuRes.ToString("x"));
            reader(context, menuRes, menu);
        }
    }

    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }

        public WindowFeatures Features { get; set; }

        public Color StatusBarColor { get; private set; }

        /// <summary>The window's root view; the activity's content view is its child.</summary>
        public FrameLayout DecorView { get; } = new FrameLayout(null);

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);

        public void SetStatusBarColor(Color color) => StatusBarColor = color;
    }

    public interface IWindowManager : IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    public class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    /// <summary>The screen, as the application's DisplayMetrics describe it.</summary>
    public class Display : Java.Lang.Object
    {
        public void GetMetrics(DisplayMetrics outMetrics)
        {
            var metrics = Metrics;
            outMetrics.WidthPixels = metrics.WidthPixels;
            outMetrics.HeightPixels = metrics.HeightPixels;
            outMetrics.Density = metrics.Density;
            outMetrics.DensityDpi = metrics.DensityDpi;
            outMetrics.ScaledDensity = metrics.ScaledDensity;
        }

        /// <summary>
        /// Android's getRealSize includes the system bars while getMetrics may leave them out; in
        /// this stub both report the same width and height.
        /// </summary>
        public void GetRealSize(Point outSize)
        {
            var metrics = Metrics;
            outSize.Set(metrics.WidthPixels, metrics.HeightPixels);
        }

        private static DisplayMetrics Metrics => global::Android.App.Application.Context?.Resources.DisplayMetrics ?? new DisplayMetrics();
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        Unspecified = 0,
        Search = 3,
        Done = 6
    }

    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0
    }

    /// <summary>There is no soft keyboard: this records whether the app last asked to hide it.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public bool IsSoftInputHidden { get; private set; }

        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            IsSoftInputHidden = true;
            return windowToken != null;
        }
    }
}
